using System;

namespace ZenmeRio
{
    /// <summary>
    /// Interfata pentru un item de meniu
    /// </summary>
    public interface IMenuElement
    {
        /// <summary>
        /// adauga in meniu un element
        /// </summary>
        /// <param name="text">textul</param>
        /// <param name="clickHandler">handler-ul o eveniment</param>
        /// <param name="enabled">trul/false enabled</param>
        IMenuElement Add(string text, EventHandler clickHandler, bool enabled);
        /// <summary>
        /// Adauga si setare begin group
        /// </summary>
        /// <param name="text">textul</param>
        /// <param name="clickHandler">handler-ul o eveniment</param>
        /// <param name="enabled">trul/false enabled</param>
        IMenuElement AddWithBeginGroup(string text, EventHandler clickHandler, bool enabled);
        /// <summary>
        /// Textul din meniu
        /// </summary>
        string Text { get; }
        bool Enabled { get; set; }
    }
    /// <summary>
    /// Handler-ul pentru oprirea unei debitari platite
    /// </summary>
    /// <param name="messsage"></param>
    /// <param name="owner"></param>
    public delegate void RequestDebitStopDelegate(string messsage, System.Windows.Forms.IWin32Window owner, string paramKey);
}
