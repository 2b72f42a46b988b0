/*
 * Names image orientations as a rotation angle with or without mirroring, numbered one to eight,
 * with zero for an unknown orientation.
 */
namespace ZalvoVex.PlatformMaui
{
    public enum ExifOrientationEnum
    {
        Orientation_unknown = 0,
        Orientation_0_degrees = 1, 
        Orientation_0_degrees_mirrored = 2,
        Orientation_180_degrees = 3, 
        Orientation_180_degrees_mirrored = 4,
        Orientation_90_degrees = 5,
        Orientation_90_degrees_mirrored = 6,
        Orientation_270_degrees = 7, 
        Orientation_270_degrees_mirrored = 8,
    }
}
