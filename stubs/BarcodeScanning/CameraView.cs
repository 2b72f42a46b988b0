/*
 * Stand-in for BarcodeScanning.Native.Maui (not served by NuGet): the camera view that reads bar codes,
 * with the settings ScanPageMlKit gives it. There is no camera here: it never reads a code.
 */
namespace BarcodeScanning;

[Flags]
public enum BarcodeFormats { None = 0, Code128 = 1, Code39 = 2, Ean13 = 4, Ean8 = 8, QRCode = 16, DataMatrix = 32, All = 0xFFFF }
public enum CaptureQuality { Lowest, Low, Medium, High, Highest }
public enum CameraFacing { Back, Front }

public class BarcodeResult
{
    public string RawValue { get; init; } = "";
}

public class OnDetectionFinishedEventArg : EventArgs
{
    public IReadOnlySet<BarcodeResult> BarcodeResults { get; init; } = new HashSet<BarcodeResult>();
}

public class CameraView : View
{
    public bool CameraEnabled { get; set; }
    public CaptureQuality CaptureQuality { get; set; }
    public bool ForceInverted { get; set; }
    public bool TapToFocusEnabled { get; set; }
    public BarcodeFormats BarcodeSymbologies { get; set; }
    public bool AimMode { get; set; }
    public bool VibrationOnDetected { get; set; }
    public CameraFacing CameraFacing { get; set; }
    public event EventHandler<OnDetectionFinishedEventArg>? OnDetectionFinished;
}
