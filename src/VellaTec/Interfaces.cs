/*
 * Declares the dispatch contracts between a host and JavaScript objects: host event callbacks,
 * notifications of script method calls and property changes, and descriptions of functions, typed
 * values and named properties. All seven interfaces are IDispatch interfaces, so clients look
 * members up by name or dispatch id at run time rather than by vtable order. A value carries an
 * IJSDataType tag that says which As accessor holds its content.
 */
using System;
using System.Runtime.InteropServices;

namespace VellaTec
{
    #region Interfaces

    [Guid("1C5700BC-2317-4062-B614-0A4E286CFE68")]
    [ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IEvents
	{
        /// <summary>
        /// Late-bound clients invoke these events by dispatch ids 101 to 106, so renumbering one
        /// breaks existing sinks. Directory and Handled are passed by reference so a handler can
        /// write them back.
        /// </summary>
        [DispId(101)]
        void OnGetUploadDir(ref string  Directory, ref bool Handled);
        /// <summary>
        /// Passed by reference, so a handler can overwrite the width, height and maximize flag.
        /// </summary>
        [DispId(102)]
        void OnBrowserResize(ref int Width, ref int Height, ref bool ResizeMaximized);
        [DispId(103)]
        void OnClose();
        [DispId(104)]
        void OnReceiveMessage(string  Data);
        [DispId(105)]
        void OnDownloadEnd(string Filename);
        [DispId(106)]
        void OnRecorderChanged();
	}
    [Guid("A3D640E8-CD18-4196-A1A2-C87C82B0F88B")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IJSObjectEvents
    {
        /// <summary>
        /// These ids start again at 101, which does not clash with IEvents because each dispatch
        /// interface has its own id space.
        /// </summary>
        [DispId(101)]
        void OnExecuteMethod(IJSObject Sender, IJSMethod Method);
        [DispId(102)]
        void OnPropertyChange(IJSObject Sender, IJSProperty Prop);
    }

    [Guid("ACFC2953-37F1-479E-B405-D0BB75E156E6")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IJSBinding
    {
        /// <summary>
        /// Receives both the owning object and the property being bound.
        /// </summary>
        void Set(IJSObject Parent, IJSProperty Prop);
    }

    /// <summary>
    /// Instance of IJSMethod represent Javascript function. 
    /// </summary>
    [Guid("C45D6A8F-AD4A-47BB-AC3A-C125D6D5D27E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IJSMethod
    {
        /// <summary>
        /// Methad name
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Instances of IJSArguments store objects for JavaScript function arguments.
        /// </summary>
        IJSArguments Arguments { get; }
        /// <summary>
        /// Instances of IJSMethod store objects for JavaScript function result.
        /// </summary>
        IJSValue ReturnValue { get; }
        /// <summary>
        /// Added new argument in function
        /// </summary>      
        /// <param name="Name">Name argument</param>
        /// <param name="DataType">Type argument</param>
        IJSMethod AddArgument(string Name, IJSDataType DataType);
        /// <summary>
        /// Event call method 
        /// </summary> 
        /// <param name="Callback">Callback class</param>
        IJSMethod OnCall(IJSCallback Callback);
    }

    /// <summary>
    /// Tags which IJSValue accessor applies; JSDT_NULL is 0 and so the default tag.
    /// </summary>
    public enum IJSDataType
    {
        JSDT_NULL,
        JSDT_STRING,
        JSDT_INT,
        JSDT_BOOL,
        JSDT_FLOAT,
        /// <summary>
        /// JSON content travels as a string through AsJSON.
        /// </summary>
        JSDT_JSON
    }

    [Guid("6DE2E6A0-3C3A-47DC-9A93-928135EDAC90")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IJSValue
    {
        /// <summary>
        /// Callers read DataType first to pick the matching accessor.
        /// </summary>
        IJSDataType DataType { get; set; }
        /// <summary>
        /// Untyped access to the value, bypassing the As accessors.
        /// </summary>
        object RawValue { get; set; }
        string AsString { get; set; }
        int AsInt { get; set; }
        bool AsBool { get; set; }
        float AsFloat { get; set; }
        string AsJSON { get; set; }
    }

    [Guid("E492419B-00AC-4A91-9AE9-9A82B07E89AE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IJSNamedValue : IJSValue
    {
        /// <summary>
        /// Adds a name to IJSValue; IJSProperty builds on this.
        /// </summary>
        string Name { get; set; }
    }

    [Guid("1F95C0E9-E7BF-48C9-AA35-88AD0149109B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IJSProperty : IJSNamedValue
    {
        IJSProperty OnGet(IJSBinding Binding);
        IJSProperty OnSet(IJSBinding Binding);
    }

        /// <summary>
        /// PORTRAIT is 0 and LANDSCAPE is 1.
        /// </summary>
        public enum BrowserOrientation
        {
            PORTRAIT,
            LANDSCAPE
        };
    #endregion
}
