/*
 * Exposes each column of one row as a typed read/write property. Getters unbox the column value
 * directly, so each column's stored type must match the property type exactly and must not be
 * DBNull. Setters box the value and hand it to the DataRow indexer. Nothing is cached in this
 * object, so every read reflects the row as it stands at that moment.
 */
using MercatorApi;
using System;
using System.Data;

namespace PelnoVik
{
	public class SEQUENC : Record
    {
        #region constructor

        /// <summary>
        /// Hands the row to Record unchanged. No column is read or checked here, so a missing
        /// column only surfaces when its property is first used.
        /// </summary>
        public SEQUENC(DataRow dataRow) : base(dataRow) { }

        #endregion

        #region properties

        /// <summary>
        /// Example: an Int16 column holding 3 returns 3. If the column were Int32, the same 3 would
        /// throw InvalidCastException, since unboxing neither widens nor narrows.
        /// </summary>
        public Int16 MODULE { get => (Int16)DataRow["MODULE"]; set => DataRow["MODULE"] = value; }
        /// <summary>
        /// For string columns, a DBNull value throws InvalidCastException rather than giving null,
        /// so the row must hold a value here before this getter is used.
        /// </summary>
        public string JOURNAL { get => (string)DataRow["JOURNAL"]; set => DataRow["JOURNAL"] = value; }
        public Int16 TYPE { get => (Int16)DataRow["TYPE"]; set => DataRow["TYPE"] = value; }
        /// <summary>
        /// Booleans unbox the same way: the column must hold a bool, so a numeric 0 or 1 stored in
        /// it throws rather than converting.
        /// </summary>
        public bool VENDEUR { get => (bool)DataRow["VENDEUR"]; set => DataRow["VENDEUR"] = value; }
        /// <summary>
        /// Writes go through the same DataRow getter as reads. The first write to a record whose
        /// row was detached therefore lands in the fresh replacement row, not the original.
        /// </summary>
        public bool TIERS { get => (bool)DataRow["TIERS"]; set => DataRow["TIERS"] = value; }
        public bool PIEDS { get => (bool)DataRow["PIEDS"]; set => DataRow["PIEDS"] = value; }
        public bool PAIEMENT { get => (bool)DataRow["PAIEMENT"]; set => DataRow["PAIEMENT"] = value; }
        public Int16 PAIEM_DEF { get => (Int16)DataRow["PAIEM_DEF"]; set => DataRow["PAIEM_DEF"] = value; }
        public Int16 IMPRESSION { get => (Int16)DataRow["IMPRESSION"]; set => DataRow["IMPRESSION"] = value; }
        public string CLI_COMPT { get => (string)DataRow["CLI_COMPT"]; set => DataRow["CLI_COMPT"] = value; }
        public bool BOUCLAGE { get => (bool)DataRow["BOUCLAGE"]; set => DataRow["BOUCLAGE"] = value; }
        /// <summary>
        /// NUMERO is read as decimal, so the column's DataType must be Decimal. A double stored
        /// there would throw on unboxing.
        /// </summary>
        public Decimal NUMERO { get => (Decimal)DataRow["NUMERO"]; set => DataRow["NUMERO"] = value; }
        public bool CREDIT { get => (bool)DataRow["CREDIT"]; set => DataRow["CREDIT"] = value; }
        public string RACCOURCI { get => (string)DataRow["RACCOURCI"]; set => DataRow["RACCOURCI"] = value; }
        public string ID_DEPOT { get => (string)DataRow["ID_DEPOT"]; set => DataRow["ID_DEPOT"] = value; }
        public string JOU_CUBIC { get => (string)DataRow["JOU_CUBIC"]; set => DataRow["JOU_CUBIC"] = value; }
        public bool DISTANT { get => (bool)DataRow["DISTANT"]; set => DataRow["DISTANT"] = value; }
        public Int16 N_COPIE { get => (Int16)DataRow["N_COPIE"]; set => DataRow["N_COPIE"] = value; }
        /// <summary>
        /// ACOMPTE is double rather than decimal, unlike NUMERO, so its values are binary floating
        /// point: 0.1 stored here is not exactly 0.1.
        /// </summary>
        public double ACOMPTE { get => (double)DataRow["ACOMPTE"]; set => DataRow["ACOMPTE"] = value; }
        public bool TRANSF_DOC { get => (bool)DataRow["TRANSF_DOC"]; set => DataRow["TRANSF_DOC"] = value; }
        public bool ASK_REF { get => (bool)DataRow["ASK_REF"]; set => DataRow["ASK_REF"] = value; }
        public bool REF_UNIQUE { get => (bool)DataRow["REF_UNIQUE"]; set => DataRow["REF_UNIQUE"] = value; }
        public bool SAV { get => (bool)DataRow["SAV"]; set => DataRow["SAV"] = value; }
        public bool MAXIMIZED { get => (bool)DataRow["MAXIMIZED"]; set => DataRow["MAXIMIZED"] = value; }
        public bool ETIQ_TIERS { get => (bool)DataRow["ETIQ_TIERS"]; set => DataRow["ETIQ_TIERS"] = value; }
        public bool ETIQ_ART { get => (bool)DataRow["ETIQ_ART"]; set => DataRow["ETIQ_ART"] = value; }
        public bool SEND_MCD { get => (bool)DataRow["SEND_MCD"]; set => DataRow["SEND_MCD"] = value; }
        public bool PAIEM_AUTO { get => (bool)DataRow["PAIEM_AUTO"]; set => DataRow["PAIEM_AUTO"] = value; }
        /// <summary>
        /// LIBRE1 to LIBRE9 are nine separate columns, each with its own property. There is no
        /// indexer over them, so code looping through them must name each one.
        /// </summary>
        public string LIBRE1 { get => (string)DataRow["LIBRE1"]; set => DataRow["LIBRE1"] = value; }
        public string LIBRE2 { get => (string)DataRow["LIBRE2"]; set => DataRow["LIBRE2"] = value; }
        public string LIBRE3 { get => (string)DataRow["LIBRE3"]; set => DataRow["LIBRE3"] = value; }
        public string LIBRE4 { get => (string)DataRow["LIBRE4"]; set => DataRow["LIBRE4"] = value; }
        public string LIBRE5 { get => (string)DataRow["LIBRE5"]; set => DataRow["LIBRE5"] = value; }
        public string LIBRE6 { get => (string)DataRow["LIBRE6"]; set => DataRow["LIBRE6"] = value; }
        public string LIBRE7 { get => (string)DataRow["LIBRE7"]; set => DataRow["LIBRE7"] = value; }
        public string LIBRE8 { get => (string)DataRow["LIBRE8"]; set => DataRow["LIBRE8"] = value; }
        public string LIBRE9 { get => (string)DataRow["LIBRE9"]; set => DataRow["LIBRE9"] = value; }
        public bool PROTTC { get => (bool)DataRow["PROTTC"]; set => DataRow["PROTTC"] = value; }
        /// <summary>
        /// ARCHIV_PDF and the numbered ARCHIVPDF_1 to ARCHIVPDF_9 further down are distinct
        /// columns; the underscore position is part of each column name string.
        /// </summary>
        public bool ARCHIV_PDF { get => (bool)DataRow["ARCHIV_PDF"]; set => DataRow["ARCHIV_PDF"] = value; }
        /// <summary>
        /// NUMERO_0 is its own column, separate from NUMERO, so writing one never changes the
        /// other.
        /// </summary>
        public Decimal NUMERO_0 { get => (Decimal)DataRow["NUMERO_0"]; set => DataRow["NUMERO_0"] = value; }
        /// <summary>
        /// DATEMAX_0 must hold a DateTime. DBNull here throws InvalidCastException, so an empty
        /// date cannot be read through this property.
        /// </summary>
        public DateTime DATEMAX_0 { get => (DateTime)DataRow["DATEMAX_0"]; set => DataRow["DATEMAX_0"] = value; }
        public Int16 N_VCS { get => (Int16)DataRow["N_VCS"]; set => DataRow["N_VCS"] = value; }
        public Int16 NIVEAU { get => (Int16)DataRow["NIVEAU"]; set => DataRow["NIVEAU"] = value; }
        public Int16 NIVEAU2 { get => (Int16)DataRow["NIVEAU2"]; set => DataRow["NIVEAU2"] = value; }
        public bool ASK_JOU { get => (bool)DataRow["ASK_JOU"]; set => DataRow["ASK_JOU"] = value; }
        public bool TOUCH { get => (bool)DataRow["TOUCH"]; set => DataRow["TOUCH"] = value; }
        public Int16 ORDRE { get => (Int16)DataRow["ORDRE"]; set => DataRow["ORDRE"] = value; }
        public bool PROD { get => (bool)DataRow["PROD"]; set => DataRow["PROD"] = value; }
        public bool WEB { get => (bool)DataRow["WEB"]; set => DataRow["WEB"] = value; }
        public bool NON_LOT { get => (bool)DataRow["NON_LOT"]; set => DataRow["NON_LOT"] = value; }
        public string COMPTE { get => (string)DataRow["COMPTE"]; set => DataRow["COMPTE"] = value; }
        public string COMPTE_LIB { get => (string)DataRow["COMPTE_LIB"]; set => DataRow["COMPTE_LIB"] = value; }
        public Int16 SUBTYPE { get => (Int16)DataRow["SUBTYPE"]; set => DataRow["SUBTYPE"] = value; }
        public bool DICO { get => (bool)DataRow["DICO"]; set => DataRow["DICO"] = value; }
        public string ID_DEV_FIN { get => (string)DataRow["ID_DEV_FIN"]; set => DataRow["ID_DEV_FIN"] = value; }
        public string LIBELLE { get => (string)DataRow["LIBELLE"]; set => DataRow["LIBELLE"] = value; }
        public bool SEL { get => (bool)DataRow["SEL"]; set => DataRow["SEL"] = value; }
        public bool SHOW_VCS { get => (bool)DataRow["SHOW_VCS"]; set => DataRow["SHOW_VCS"] = value; }
        public bool INPUT_SOLD { get => (bool)DataRow["INPUT_SOLD"]; set => DataRow["INPUT_SOLD"] = value; }
        public bool DATE_LIGN { get => (bool)DataRow["DATE_LIGN"]; set => DataRow["DATE_LIGN"] = value; }
        public string FILTR_AUTO { get => (string)DataRow["FILTR_AUTO"]; set => DataRow["FILTR_AUTO"] = value; }
        public bool ISTAT { get => (bool)DataRow["ISTAT"]; set => DataRow["ISTAT"] = value; }
        public string REP_PDF { get => (string)DataRow["REP_PDF"]; set => DataRow["REP_PDF"] = value; }
        public Int16 NIV_PRINT { get => (Int16)DataRow["NIV_PRINT"]; set => DataRow["NIV_PRINT"] = value; }
        public bool TVA_CASH { get => (bool)DataRow["TVA_CASH"]; set => DataRow["TVA_CASH"] = value; }
        /// <summary>
        /// TVA3_TYPED and the other byte properties need a column typed Byte. An Int16 column
        /// holding 1 would throw on unboxing, even though 1 fits in a byte.
        /// </summary>
        public byte TVA3_TYPED { get => (byte)DataRow["TVA3_TYPED"]; set => DataRow["TVA3_TYPED"] = value; }
        public byte TVA3_REGIM { get => (byte)DataRow["TVA3_REGIM"]; set => DataRow["TVA3_REGIM"] = value; }
        public bool MASK_PER { get => (bool)DataRow["MASK_PER"]; set => DataRow["MASK_PER"] = value; }
        public bool TVA_OD { get => (bool)DataRow["TVA_OD"]; set => DataRow["TVA_OD"] = value; }
        /// <summary>
        /// TVA4_TYPED and TVA4_REGIM mirror TVA3_TYPED and TVA3_REGIM in type but map to their own
        /// columns.
        /// </summary>
        public byte TVA4_TYPED { get => (byte)DataRow["TVA4_TYPED"]; set => DataRow["TVA4_TYPED"] = value; }
        public byte TVA4_REGIM { get => (byte)DataRow["TVA4_REGIM"]; set => DataRow["TVA4_REGIM"] = value; }
        /// <summary>
        /// ANA_SIMPL1 to ANA_SIMPL9 are nine independent bool columns read one by one. Each must
        /// hold true or false, not DBNull.
        /// </summary>
        public bool ANA_SIMPL1 { get => (bool)DataRow["ANA_SIMPL1"]; set => DataRow["ANA_SIMPL1"] = value; }
        public bool ANA_SIMPL2 { get => (bool)DataRow["ANA_SIMPL2"]; set => DataRow["ANA_SIMPL2"] = value; }
        public bool ANA_SIMPL3 { get => (bool)DataRow["ANA_SIMPL3"]; set => DataRow["ANA_SIMPL3"] = value; }
        public bool ANA_SIMPL4 { get => (bool)DataRow["ANA_SIMPL4"]; set => DataRow["ANA_SIMPL4"] = value; }
        public bool ANA_SIMPL5 { get => (bool)DataRow["ANA_SIMPL5"]; set => DataRow["ANA_SIMPL5"] = value; }
        public bool ANA_SIMPL6 { get => (bool)DataRow["ANA_SIMPL6"]; set => DataRow["ANA_SIMPL6"] = value; }
        public bool ANA_SIMPL7 { get => (bool)DataRow["ANA_SIMPL7"]; set => DataRow["ANA_SIMPL7"] = value; }
        public bool ANA_SIMPL8 { get => (bool)DataRow["ANA_SIMPL8"]; set => DataRow["ANA_SIMPL8"] = value; }
        public bool ANA_SIMPL9 { get => (bool)DataRow["ANA_SIMPL9"]; set => DataRow["ANA_SIMPL9"] = value; }
        public bool PRESTAT { get => (bool)DataRow["PRESTAT"]; set => DataRow["PRESTAT"] = value; }
        /// <summary>
        /// LIENS takes only byte values from 0 to 255. Assigning from an int needs an explicit
        /// cast, and an unchecked (byte)256 stores 0.
        /// </summary>
        public byte LIENS { get => (byte)DataRow["LIENS"]; set => DataRow["LIENS"] = value; }
        /// <summary>
        /// LIB_F, LIB_N, LIB_E and LIB_D are four separate string columns with the same read and
        /// write rules as the other strings.
        /// </summary>
        public string LIB_F { get => (string)DataRow["LIB_F"]; set => DataRow["LIB_F"] = value; }
        public string LIB_N { get => (string)DataRow["LIB_N"]; set => DataRow["LIB_N"] = value; }
        public string LIB_E { get => (string)DataRow["LIB_E"]; set => DataRow["LIB_E"] = value; }
        public string LIB_D { get => (string)DataRow["LIB_D"]; set => DataRow["LIB_D"] = value; }
        public bool FIDELSERV { get => (bool)DataRow["FIDELSERV"]; set => DataRow["FIDELSERV"] = value; }
        public bool FIDELSYS { get => (bool)DataRow["FIDELSYS"]; set => DataRow["FIDELSYS"] = value; }
        public string CUSTOMIZER { get => (string)DataRow["CUSTOMIZER"]; set => DataRow["CUSTOMIZER"] = value; }
        public bool CUSTMZR_DB { get => (bool)DataRow["CUSTMZR_DB"]; set => DataRow["CUSTMZR_DB"] = value; }
        public string DOSSIER { get => (string)DataRow["DOSSIER"]; set => DataRow["DOSSIER"] = value; }
        /// <summary>
        /// MODELEX_1 to MODELEX_9 form another numbered set of separate string columns, and each
        /// property touches only its own column.
        /// </summary>
        public string MODELEX_1 { get => (string)DataRow["MODELEX_1"]; set => DataRow["MODELEX_1"] = value; }
        public string MODELEX_2 { get => (string)DataRow["MODELEX_2"]; set => DataRow["MODELEX_2"] = value; }
        public string MODELEX_3 { get => (string)DataRow["MODELEX_3"]; set => DataRow["MODELEX_3"] = value; }
        public string MODELEX_4 { get => (string)DataRow["MODELEX_4"]; set => DataRow["MODELEX_4"] = value; }
        public string MODELEX_5 { get => (string)DataRow["MODELEX_5"]; set => DataRow["MODELEX_5"] = value; }
        public string MODELEX_6 { get => (string)DataRow["MODELEX_6"]; set => DataRow["MODELEX_6"] = value; }
        public string MODELEX_7 { get => (string)DataRow["MODELEX_7"]; set => DataRow["MODELEX_7"] = value; }
        public string MODELEX_8 { get => (string)DataRow["MODELEX_8"]; set => DataRow["MODELEX_8"] = value; }
        public string MODELEX_9 { get => (string)DataRow["MODELEX_9"]; set => DataRow["MODELEX_9"] = value; }
        public string TAB_PIED { get => (string)DataRow["TAB_PIED"]; set => DataRow["TAB_PIED"] = value; }
        public string FORMULE_QX { get => (string)DataRow["FORMULE_QX"]; set => DataRow["FORMULE_QX"] = value; }
        public string FORMULE_TX { get => (string)DataRow["FORMULE_TX"]; set => DataRow["FORMULE_TX"] = value; }
        /// <summary>
        /// SITE_AFER is Int16 like MODULE, so values outside -32768 to 32767 cannot be stored
        /// through it.
        /// </summary>
        public Int16 SITE_AFER { get => (Int16)DataRow["SITE_AFER"]; set => DataRow["SITE_AFER"] = value; }
        public string FORMULE_LX { get => (string)DataRow["FORMULE_LX"]; set => DataRow["FORMULE_LX"] = value; }
        public bool BAL { get => (bool)DataRow["BAL"]; set => DataRow["BAL"] = value; }
        public string MAILACTION { get => (string)DataRow["MAILACTION"]; set => DataRow["MAILACTION"] = value; }
        public bool MAILHIDDEN { get => (bool)DataRow["MAILHIDDEN"]; set => DataRow["MAILHIDDEN"] = value; }
        public bool MAILHIDDEA { get => (bool)DataRow["MAILHIDDEA"]; set => DataRow["MAILHIDDEA"] = value; }
        public bool FOCUSGRID { get => (bool)DataRow["FOCUSGRID"]; set => DataRow["FOCUSGRID"] = value; }
        public bool SAVECOLS { get => (bool)DataRow["SAVECOLS"]; set => DataRow["SAVECOLS"] = value; }
        /// <summary>
        /// PAIEM_ARR is Int16 like PAIEM_DEF, while PAIEMENT and PAIEM_AUTO are bools. Each
        /// property casts to its own column's type.
        /// </summary>
        public Int16 PAIEM_ARR { get => (Int16)DataRow["PAIEM_ARR"]; set => DataRow["PAIEM_ARR"] = value; }
        public bool FREEDELITY { get => (bool)DataRow["FREEDELITY"]; set => DataRow["FREEDELITY"] = value; }
        public string FREEDSTORE { get => (string)DataRow["FREEDSTORE"]; set => DataRow["FREEDSTORE"] = value; }
        public string JOU_FAC_AC { get => (string)DataRow["JOU_FAC_AC"]; set => DataRow["JOU_FAC_AC"] = value; }
        /// <summary>
        /// ARCHIVPDF_1 to ARCHIVPDF_9 are nine bool columns. A new numbered column needs its own
        /// property added here.
        /// </summary>
        public bool ARCHIVPDF_1 { get => (bool)DataRow["ARCHIVPDF_1"]; set => DataRow["ARCHIVPDF_1"] = value; }
        public bool ARCHIVPDF_2 { get => (bool)DataRow["ARCHIVPDF_2"]; set => DataRow["ARCHIVPDF_2"] = value; }
        public bool ARCHIVPDF_3 { get => (bool)DataRow["ARCHIVPDF_3"]; set => DataRow["ARCHIVPDF_3"] = value; }
        public bool ARCHIVPDF_4 { get => (bool)DataRow["ARCHIVPDF_4"]; set => DataRow["ARCHIVPDF_4"] = value; }
        public bool ARCHIVPDF_5 { get => (bool)DataRow["ARCHIVPDF_5"]; set => DataRow["ARCHIVPDF_5"] = value; }
        public bool ARCHIVPDF_6 { get => (bool)DataRow["ARCHIVPDF_6"]; set => DataRow["ARCHIVPDF_6"] = value; }
        public bool ARCHIVPDF_7 { get => (bool)DataRow["ARCHIVPDF_7"]; set => DataRow["ARCHIVPDF_7"] = value; }
        public bool ARCHIVPDF_8 { get => (bool)DataRow["ARCHIVPDF_8"]; set => DataRow["ARCHIVPDF_8"] = value; }
        public bool ARCHIVPDF_9 { get => (bool)DataRow["ARCHIVPDF_9"]; set => DataRow["ARCHIVPDF_9"] = value; }

        #endregion
    }
}
