/*
 * Holds one string, set by the constructor, in a reference wrapper.
 */
using System;

namespace ValreZo
{
    public class StringContainer
    {
        public string String { get; private set; }
        public StringContainer(string s)
        {
            String = s;
        }
    }
}
