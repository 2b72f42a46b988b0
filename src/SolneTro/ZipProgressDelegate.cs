/*
 * Progress callback of Zipper and Unzipper: value out of max (a percentage out of 100, or the
 * entries saved out of all entries).
 */
namespace SolneTro
{
    public delegate void ZipProgressDelegate(int value, int max);
}
