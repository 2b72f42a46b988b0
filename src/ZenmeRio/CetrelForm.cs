/*
 * Runs one payment-terminal command in a borderless modal dialog and closes it with OK or Cancel
 * according to the driver's callbacks. The constructor stores the command, amount and billing form
 * and fills the labels. Load switches the driver to asynchronous mode, subscribes three handlers
 * and starts a transaction or a balance. The completion, device and error callbacks write status
 * lines through display into a five-line rolling log, and a successful transaction is followed by
 * a commit whose own completion sets OK. FormClosed puts the driver back to synchronous mode and
 * detaches the handlers, so Load and FormClosed must stay paired.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MercatorApi;
using MercatorController;

namespace ZenmeRio {
/// <summary>
/// Every close set by the code goes through DialogResult: OK after a completed commit or balance,
/// and Cancel after a refused start or a driver error.
/// </summary>
internal class CetrelForm : PayTermBaseModalForm {
    /// <summary>
    /// Decides which driver call Load makes, Transaction or Balance; any other value starts nothing
    /// and only shows its name on the amount line.
    /// </summary>
    PayTermCetrel.CommandsEnum _cmd;
    PayTermCetrel              _payTermCetrel;
    /// <summary>
    /// Signed amount in currency units; Load turns a negative value into a reversal.
    /// </summary>
    double                     _montant;
    Form                       _billingForm;
    Panel                      panel1;
    Label                      labelAmount;
    Label                      labelResult1;
    PictureBox                 pictureBox1;
    Button                     buttonCancel;
    Label                      labelResult3;
    Label                      labelResult2;
    Label                      labelResult5;
    Label                      labelResult4;
    /// <summary>
    /// Last status and event codes shown; starting at -1 means the first reading from the driver is
    /// displayed unless it is -1 itself, and later readings are displayed only when they change.
    /// </summary>
    int                        deviceStatus = -1,
                               deviceEventCode = -1;
    IContainer                 components = null;
    /// <summary>
    /// The member names are sent to the driver as strings through ToString, so renaming a member
    /// changes the function requested.
    /// </summary>
    private enum functionsEnum {
        debit,
        reversal
    }
    public CetrelForm( PayTermCetrel.CommandsEnum cmd, PayTermCetrel payTermCetrel, double montant, Form billingForm ) {
        InitializeComponent();
        _cmd = cmd;
        _payTermCetrel   = payTermCetrel;
        _montant = montant;
        _billingForm = billingForm;
        buttonCancel.Text   = Api.Iif_langue( Globals.Langue, 1 );
        // Only a transaction can be aborted from this dialog; for a balance the cancel button is
        // hidden.
        buttonCancel.Visible = cmd == PayTermCetrel.CommandsEnum.Transaction;
        if ( cmd == PayTermCetrel.CommandsEnum.Transaction )
            labelAmount.Text = Api.Transform( montant, "### ### ##0.00" ) + " EUR";
        else
            labelAmount.Text = cmd.ToString();
        // Clears the designer placeholder texts; display relies on empty labels to find the next
        // free line.
        labelResult1  .Text =
        labelResult2  .Text =
        labelResult3  .Text =
        labelResult4  .Text =
        labelResult5  .Text = "";
    }
    private void CetrelForm_Load( object sender, EventArgs e ) {
        // Asynchronous mode is set before the handlers are attached and the command is started,
        // and FormClosed undoes both steps.
        _payTermCetrel.driver.Async = 1;
        _payTermCetrel.driver.OnCommandCompleteEvent                                     += new pelrorix.OnCommandCompleteDelegate(             driver_OnCommandCompleteHandler               );
        _payTermCetrel.driver .OnDeviceEventEvent                                   += new pelrorix.OnDeviceEventDelegate(              driver_OnDeviceEventHandler                 );
        _payTermCetrel.driver .OnErrorEvent                                         += new pelrorix.OnErrorDelegate(                    driver_OnErrorEvent                         );
        _payTermCetrel.driver .SetEventsMarshaled( this, 14                     );
        if ( _cmd == PayTermCetrel.CommandsEnum.Transaction ) {
            // Rounding to cents before the sign test means that, for example, -0.004 rounds to
            // zero and is sent as a debit.
            functionsEnum  functionsEnum  = (Math.Round(_montant, 2) < 0) ? functionsEnum.reversal : functionsEnum.debit;
            // The driver gets a positive whole number of cents. 19.99 * 100 is 1998.9999999999998
            // in double arithmetic, and Math.Round brings it to 1999 before Convert.ToInt32. An
            // amount of -12.5 is sent as a reversal of 1250.
            int            result         = _payTermCetrel.driver.Transaction(
                                            functionsEnum.ToString(),
                                            Convert.ToInt32( Math.Abs(Math.Round(Math.Abs(_montant)*100.0)) ),
                                            0
                                        );
            // A nonzero result means the start failed; the form hides, reports the code and the
            // driver message, and setting DialogResult closes the modal dialog with Cancel.
            if ( result != 0 ) {
                Visible = false;
                Api.Stop(
                    Api.Iif_langue( Globals.Langue, "Impossible to send the transaction!", "Onmogelijk de transactie te sturen!", "Impossible d'envoyer la transaction !" ) + string.Format ( " (err = {0})\r\n", result )+
                    _payTermCetrel.driver.ExceptionMessage, _billingForm
                );
                DialogResult = DialogResult.Cancel;
            }
        }
        else if ( _cmd == PayTermCetrel.CommandsEnum.Balance ) {
            // Same handling as a failed transaction start, with its own message.
            int            result         = _payTermCetrel.driver.Balance();
            if ( result != 0 ) {
                Visible = false;
                Api.Stop(
                    "Impossible to run the balance procedure!" + string.Format ( " (err = {0})\r\n", result )+
                    _payTermCetrel.driver.ExceptionMessage
                );
                DialogResult = DialogResult.Cancel;
            }
        }
    }
    private void CetrelForm_FormClosed( object sender, FormClosedEventArgs e ) {
        // Undoes Load so the driver keeps no handlers pointing at this closed form; -= with new
        // delegate objects still works because delegates compare equal by target and method.
        _payTermCetrel.driver .Async = 0;
        _payTermCetrel.driver .OnCommandCompleteEvent                                    -= new pelrorix.OnCommandCompleteDelegate(             driver_OnCommandCompleteHandler               );
        _payTermCetrel.driver .OnDeviceEventEvent                                  -= new pelrorix.OnDeviceEventDelegate(              driver_OnDeviceEventHandler                 );
        _payTermCetrel.driver .OnErrorEvent                                        -= new pelrorix.OnErrorDelegate(                    driver_OnErrorEvent                         );
    }
    private void buttonCancel_Click( object sender, EventArgs e ) {
        // Logs the cancel text and then asks the driver to abort; nothing here sets DialogResult,
        // so the dialog stays open until a driver event closes it.
        display( Api.Iif_langue( Api.ApiLangue, 1 ) );
        int result  = _payTermCetrel.driver.Abort();
    }
    private void display( string s ) {
        if ( labelResult1.Text == "" )
            labelResult1.Text = s;
        else if ( labelResult2.Text == "" )
            labelResult2.Text = s;
        else if ( labelResult3.Text == "" )
            labelResult3.Text = s;
        else if ( labelResult4.Text == "" )
            labelResult4.Text = s;
        else if ( labelResult5.Text == "" )
            labelResult5.Text = s;
        else {
            labelResult1.Text = labelResult2.Text;
            labelResult2.Text = labelResult3.Text;
            labelResult3.Text = labelResult4.Text;
            labelResult4.Text = labelResult5.Text;
            labelResult5.Text = s;
        }
    }
    private void driver_OnCommandCompleteHandler( int exceptionCode ) {
        string cmd       = "";
        // The id is read before Complete fetches the results, and any exception from Complete is
        // caught so the log line and the next step still run.
        int    cmdid     = _payTermCetrel.driver.CompletedCommand;                                          // Get the command id from the driver
        try {
            _payTermCetrel.driver.Complete( 0 );                                                             // Ask for the results
        }
        catch {
        }
        // The name only labels the log line; an unknown id leaves cmd empty, and the line shows
        // just the number.
        switch ( cmdid ) {                                                                       // Identify the sent command
        case (int)pelrorix.Commands.TRANSACTION:
            cmd = "Transaction";
            break;
        case (int)pelrorix.Commands.COMMIT:
            cmd = "Commit";
            break;
        case (int)pelrorix.Commands.PARTIALCOMMIT:
            cmd = "PartialCommit";
            break;
        case (int)pelrorix.Commands.OPEN:
            cmd = "Open";
            break;
        case (int)pelrorix.Commands.CLOSE:
            cmd = "Close";
            break;
        case (int)pelrorix.Commands.QUERYSTATUS:
            cmd = "QueryStatus";
            break;
        case (int)pelrorix.Commands.BALANCE:
            cmd = "Balance";
            break;
        case (int)pelrorix.Commands.DEVICECONTROL:
            cmd = "DeviceControl";
            break;
        case (int)pelrorix.Commands.VALIDATION:
            cmd = "Validation";
            break;
        }
        if ( exceptionCode == 0 ) {                                                                  // Command succeeded
            display(
                Api.Iif_langue( Globals.Langue, "Command completed:", "Command completed:", "Commande terminée :" ) +" "+
                cmdid.ToString() + " (" + cmd + ")"
            );                                                   //  Display completion message to operator
            // A completed TRANSACTION starts Commit(true). Its completion comes back here as
            // COMMIT and closes the dialog with OK. BALANCE closes at once, and other ids are only
            // logged.
            if ( cmdid == (int)pelrorix.Commands.TRANSACTION ) {                                                 // If command was transaction, must commit
                display( "Commit Request" );
                _payTermCetrel.driver.Commit( true );
            }
            else if ( cmdid == (int)pelrorix.Commands.COMMIT ) // Command was COMMIT
                DialogResult = DialogResult.OK;
            else if ( cmdid == (int)pelrorix.Commands.BALANCE ) // Command was BALANCE
                DialogResult = DialogResult.OK;
        }
        else {                                                                                    // Command failed
            // A failed command only logs its id, name, code and driver message; the dialog stays
            // open.
            display(
                cmdid.ToString() + " (" + cmd + ") : " +
                exceptionCode.ToString() + " \"" +
                _payTermCetrel.driver.ExceptionMessage + "\""
            );              //  Display error message
        }
    }
    private void driver_OnDeviceEventHandler( int ReaderStatus, string AID ) {
        // Codes are read from driver properties and compared with the last shown values, so
        // repeated events do not fill the log with duplicates; codes not listed below are
        // remembered but not shown.
        int status = _payTermCetrel.driver.DeviceStatusCode;
        if ( status != deviceStatus ) {
            deviceStatus = status;
            switch( deviceStatus ) {
            case (int)pelrorix.Status.STATUS_CLOSED   :
                display( Api.Iif_langue( Globals.Langue, "Terminal closed", "Terminal closed", "Terminal fermé" ) );
                break;
            case (int)pelrorix.Status.STATUS_OPEN     :
                display( Api.Iif_langue( Globals.Langue, "Terminal open", "Terminal open", "Terminal ouvert" ) );
                break;
            case (int)pelrorix.Status.STATUS_BUSY     :
                display( Api.Iif_langue( Globals.Langue, "Terminal busy", "Terminal busy", "Terminal occupé" ) );
                break;
            case (int)pelrorix.Status.STATUS_NOANSWER :
                display( Api.Iif_langue( Globals.Langue, "Terminal no answer", "Terminal no answer", "Terminal pas de réponse" ) );
                break;
            case (int)pelrorix.Status.STATUS_NOT_INIT :
                display( Api.Iif_langue( Globals.Langue, "Terminal not initialized", "Terminal not initialized", "Terminal non initialisé" ) );
                break;
            }
        }
        status = _payTermCetrel.driver.DeviceEventCode;
        if ( deviceEventCode != status ) {
            deviceEventCode = status;
            switch( deviceEventCode ) {
            case (int)pelrorix.DeviceEvents.EMPTY     :
                display( Api.Iif_langue( Globals.Langue, "Card reader empty", "Card reader empty", "Lecteur carte vide" ) );
                break;
            case (int)pelrorix.DeviceEvents.LOAD      :
                display( Api.Iif_langue( Globals.Langue, "Card loaded", "Card loaded", "Carte insérée" ) );
                break;
            case (int)pelrorix.DeviceEvents.EJECT     :
                display( Api.Iif_langue( Globals.Langue, "Card ejected", "Card ejected", "Carte retirée" ) );
                break;
            case (int)pelrorix.DeviceEvents.RETAIN    :
                display( Api.Iif_langue( Globals.Langue, "Card retained", "Card retained", "Carte retenue" ) );
                break;
            }
        }
    }
    /// <summary>
    /// Any driver error ends the dialog: the form is hidden before the Api.Stop message appears,
    /// then closed with Cancel.
    /// </summary>
    private void driver_OnErrorEvent( int exceptionCode, string exceptionMessage ) {                         // Error handler called by driver
        Visible = false;
        Api.Stop(
            Api.Iif_langue( Globals.Langue, "Impossible to send the payment!", "Onmogelijk de betaling te sturen!", "Impossible d'envoyer le paiement !" ) + string.Format ( " (err = {0})\r\n", exceptionCode )+
            exceptionMessage, _billingForm
        );
        DialogResult = DialogResult.Cancel;
    }
    /// <summary>
    /// Designer components are disposed only on an explicit Dispose, not from a finalizer.
    /// </summary>
    protected override void Dispose( bool disposing ) {
        if ( disposing && components != null )
            components.Dispose();
        base.Dispose( disposing );
    }
    /// <summary>
    /// Designer layout: the amount line sits at 73 under the picture, and the five status lines
    /// stack from 105 to 185 in 20-pixel steps.
    /// </summary>
    private void InitializeComponent() {
        ComponentResourceManager resources = new ComponentResourceManager( typeof( CetrelForm ) );
        panel1       = new Panel();
        labelResult3 = new Label();
        labelResult2 = new Label();
        labelAmount  = new Label();
        labelResult1 = new Label();
        pictureBox1  = new PictureBox();
        buttonCancel = new Button();
        labelResult5 = new Label();
        labelResult4 = new Label();
        panel1.SuspendLayout();
        ( (ISupportInitialize)pictureBox1 ).BeginInit();
        SuspendLayout();
        // panel1
        panel1.BorderStyle = BorderStyle.FixedSingle;
        panel1.Controls.Add( labelResult5 );
        panel1.Controls.Add( labelResult4 );
        panel1.Controls.Add( labelResult3 );
        panel1.Controls.Add( labelResult2 );
        panel1.Controls.Add( labelAmount );
        panel1.Controls.Add( labelResult1 );
        panel1.Controls.Add( pictureBox1 );
        panel1.Controls.Add( buttonCancel );
        panel1.Dock = DockStyle.Fill;
        panel1.Location = new Point( 0, 0 );
        panel1.Name = "panel1";
        panel1.Size = new Size( 296, 257 );
        panel1.TabIndex = 8;
        // labelResult3
        labelResult3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        labelResult3.Location = new Point( -1, 145 );
        labelResult3.Name = "labelResult3";
        labelResult3.Size = new Size( 296, 17 );
        labelResult3.TabIndex = 13;
        labelResult3.Text = "labelResult3";
        labelResult3.TextAlign = ContentAlignment.MiddleCenter;
        // labelResult2
        labelResult2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        labelResult2.Location = new Point( -1, 125 );
        labelResult2.Name = "labelResult2";
        labelResult2.Size = new Size( 296, 17 );
        labelResult2.TabIndex = 12;
        labelResult2.Text = "labelResult2";
        labelResult2.TextAlign = ContentAlignment.MiddleCenter;
        // labelAmount
        labelAmount.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        labelAmount.Font = new Font( "Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ( (byte)( 0 ) ) );
        labelAmount.Location = new Point( -1, 73 );
        labelAmount.Name = "labelAmount";
        labelAmount.Size = new Size( 296, 23 );
        labelAmount.TabIndex = 11;
        labelAmount.Text = "labelAmount";
        labelAmount.TextAlign = ContentAlignment.MiddleCenter;
        // labelResult1
        labelResult1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        labelResult1.Location = new Point( -1, 105 );
        labelResult1.Name = "labelResult1";
        labelResult1.Size = new Size( 296, 17 );
        labelResult1.TabIndex = 10;
        labelResult1.Text = "labelResult1";
        labelResult1.TextAlign = ContentAlignment.MiddleCenter;
        // pictureBox1
        pictureBox1.Anchor = AnchorStyles.Top;
        pictureBox1.Image = ( (Image)( resources.GetObject( "pictureBox1.Image" ) ) );
        pictureBox1.Location = new Point( 40, 11 );
        pictureBox1.Name = "pictureBox1";
        pictureBox1.Size = new Size( 218, 50 );
        pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
        pictureBox1.TabIndex = 9;
        pictureBox1.TabStop = false;
        // buttonCancel
        buttonCancel.Anchor = AnchorStyles.Bottom;
        buttonCancel.Location = new Point( 109, 221 );
        buttonCancel.Name = "buttonCancel";
        buttonCancel.Size = new Size( 75, 23 );
        buttonCancel.TabIndex = 8;
        buttonCancel.Text = "Annuler";
        buttonCancel.UseVisualStyleBackColor = true;
        buttonCancel.Click += new EventHandler( buttonCancel_Click );
        // labelResult5
        labelResult5.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        labelResult5.Location = new Point( -1, 185 );
        labelResult5.Name = "labelResult5";
        labelResult5.Size = new Size( 296, 17 );
        labelResult5.TabIndex = 15;
        labelResult5.Text = "labelResult5";
        labelResult5.TextAlign = ContentAlignment.MiddleCenter;
        // labelResult4
        labelResult4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        labelResult4.Location = new Point( -1, 165 );
        labelResult4.Name = "labelResult4";
        labelResult4.Size = new Size( 296, 17 );
        labelResult4.TabIndex = 14;
        labelResult4.Text = "labelResult4";
        labelResult4.TextAlign = ContentAlignment.MiddleCenter;
        // CetrelForm
        AutoScaleDimensions = new SizeF( 6F, 13F );
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.White;
        ClientSize = new Size( 296, 257 );
        Controls.Add( panel1 );
        FormBorderStyle = FormBorderStyle.None;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "CetrelForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "CetrelForm";
        FormClosed += new FormClosedEventHandler( CetrelForm_FormClosed );
        Load += new EventHandler( CetrelForm_Load );
        panel1.ResumeLayout( false );
        panel1.PerformLayout();
        ( (ISupportInitialize)pictureBox1 ).EndInit();
        ResumeLayout( false );
    }
}
}
