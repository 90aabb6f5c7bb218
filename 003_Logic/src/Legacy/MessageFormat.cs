using System;

namespace Logic.Legacy
{
    /// <summary>
    /// Encoding of a TextMessage in the old Windows Mobile SMS application.
    /// </summary>
    [Serializable]
    public enum MessageFormat
    {
        SevenBit,
        EightBit,
        Unicode
    }
}
