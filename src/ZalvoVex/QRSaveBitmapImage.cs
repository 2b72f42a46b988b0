/*
 * Renders a square boolean QR module matrix into a JPEG byte array with Android graphics. The
 * constructor validates the matrix, the module-size and quiet-zone setters bound the drawing
 * scale, and GetJpegBytes paints true cells as black squares on a white bitmap offset by the quiet
 * zone. It then either compresses that bitmap at full size or hands it to ResizeToJpeg for
 * scaling, and both paths recycle the bitmaps they create before returning the bytes.
 */
using Android.Graphics;

namespace ZalvoVex
{
    
    
internal class QRSaveBitmapImage
{
private int moduleSize ;
internal int GetModuleSize()
{
return moduleSize ;
}
internal void SetModuleSize(int value )
{
// Pixels per module, bounded to 1..100; the constructor sets 2.
if (value < 1 || value > 100)
throw new System . ArgumentException ("Module size error. Default is 2." ) ;
moduleSize = value ;
}


private int quietZone ;
internal int GetQuietZone()
{
return quietZone ;
}
internal void SetQuietZone(int value )
{
// Margin in pixels on each side of the code, bounded to 0..400.
if (value < 0 || value > 400)
throw new System . ArgumentException ("Quiet zone must be 0 to 400. Default is 8." ) ;
quietZone = value ;
}

private readonly bool[,] qrCodeMatrix ;
private readonly int qrCodeDimension ; 
private int imageDimension ; 

internal QRSaveBitmapImage(bool[,] matrix )
{
moduleSize = 2 ; quietZone = 8 ;
if (matrix == null )
throw new System . ArgumentException ("QRSaveBitmapImage: QRCodeMatrix is null" ) ;
int width = matrix . GetLength (0 ) ;
int height = matrix . GetLength (1 ) ;
if (! (width == height ))
throw new System . ArgumentException ("QRSaveBitmapImage: QRCodeMatrix width and height are not equal" ) ;
// Accepts only sides 21, 25, 29 and so on up to 177, that is 21 plus a multiple of 4; 23 fails
// because (23 - 21) % 4 is 2.
if (! (width >= 21 && width <= 177 ) || (width - 21 ) % 4 != 0 )
throw new System . ArgumentException ("QRSaveBitmapImage: Invalid QRCodeMatrix dimension" ) ;
qrCodeMatrix = matrix ;
qrCodeDimension = width ;
}
internal byte[] GetJpegBytes()
{
return GetJpegBytes (System . Drawing . Size . Empty ) ;
}
internal byte[] GetJpegBytes(System . Drawing . Size size )
{
// With the defaults and a 21-module matrix: 2 * 21 + 2 * 8 = 58 pixels square. Recomputed on each
// call so setter changes take effect.
imageDimension = GetModuleSize ( ) * qrCodeDimension + 2 * GetQuietZone ( ) ;
using (Bitmap bitmap = Bitmap . CreateBitmap (imageDimension , imageDimension , Bitmap . Config . Argb8888 ) )
{
using (Canvas canvas = new Canvas (bitmap ) )
using (Paint paint = new Paint ( )
{AntiAlias = true
,FilterBitmap = true
,Dither = true
,Color = Color . Black
,StrokeWidth = 0f
}
)
{
bitmap . EraseColor (Color . White ) ;
paint . SetStyle (Paint . Style . FillAndStroke ) ;
int x = GetQuietZone ( ) ;
int y = GetQuietZone ( ) ;
// Row index advances y and column index advances x; x returns to the quiet zone after each row.
for (int row = 0 ; row < qrCodeDimension ; row++ )
{
for (int col = 0 ; col < qrCodeDimension ; col++ )
{
if (qrCodeMatrix [row , col ] )
canvas . DrawRect (x , y , x + GetModuleSize ( ) , y + GetModuleSize ( ) , paint ) ; 
x += GetModuleSize ( ) ; 
}
x = GetQuietZone ( ) ; 
y += GetModuleSize ( ) ;
}
// Size.Empty, as passed by the parameterless overload, keeps the native size; any other size acts
// as scaling bounds.
if (size == System . Drawing . Size . Empty )
{
using (System . IO . MemoryStream stream = new System . IO . MemoryStream ( ) )
{
bitmap . Compress (Bitmap . CompressFormat . Jpeg , 100 , stream ) ;
bitmap . Recycle ( ) ;
return stream . ToArray ( ) ;
}
}
return ResizeToJpeg (bitmap , size . Width , size . Height ) ;
}
}
}
private byte[] ResizeToJpeg(Bitmap source , float maxWidth , float maxHeight )
{
float newHeight , newWidth ;
int height = source . Height ;
int width = source . Width ;
Bitmap scaled ;
// The bitmap from GetJpegBytes is square, so the else branch runs and only maxWidth matters: a
// 116-pixel image with size 232x100 gives ratio 0.5 and height 116 / 0.5 = 232, a 232x232 result.
if (height > width )
{
newHeight = maxHeight ;
float ratio = height / maxHeight ; 
newWidth = width / ratio ;
}
else
{
newWidth = maxWidth ;
float ratio = width / maxWidth ; 
newHeight = height / ratio ;
}
// Dimensions are truncated to whole pixels; the source is recycled once the scaled copy exists.
scaled = Bitmap . CreateScaledBitmap (source , ( int ) newWidth , ( int ) newHeight , true ) ;
source . Recycle ( ) ;
using (System . IO . MemoryStream stream = new System . IO . MemoryStream ( ) )
{
scaled . Compress (Bitmap . CompressFormat . Jpeg , 100 , stream ) ;
scaled . Recycle ( ) ;
return stream . ToArray ( ) ;
}
} 
}
}
