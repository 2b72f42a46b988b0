/*
 * Declares a late-bound (IDispatch) COM recorder contract: a settable file name and options,
 * read-only position, count, state and tracks, plus record, play-range and stop commands.
 */
using System;
using System.Runtime.InteropServices;

namespace VellaTec
{
    [Guid("D89DA2B6-B7BF-4065-80F5-6D78B331C7DD")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IRecorder
    {
        string Filename { get; set; }
        int Position { get; }
        int Count { get; }
        RecorderState State { get; }
        long Options { get; set; }
        IRecTracks Tracks { get; }
        void Rec(string Label);
        void Play(int From, int To);
        void Stop();
    }
}
