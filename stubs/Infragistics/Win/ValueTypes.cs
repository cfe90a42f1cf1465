// Stand-in for the commercial WinForms control suite: the small value types and enumerations the repo's
// code uses, written from its callers.
namespace Infragistics.Win
{
    /// <summary>
    /// A boolean that may be left to the control's default.
    /// </summary>
    public enum DefaultableBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>
    /// An integer that may be left to the control's default.
    /// </summary>
    public struct DefaultableInteger
    {
        private readonly int _value;
        private readonly bool _isSet;

        public DefaultableInteger(int value)
        {
            _value = value;
            _isSet = true;
        }

        public bool IsDefault
        {
            get { return !_isSet; }
        }

        public int Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// Whether an image is scaled into the space of the control.
    /// </summary>
    public enum ScaleImage
    {
        /// <summary>Shrunk to fit when larger than the control.</summary>
        Default,
        /// <summary>Drawn at its own size.</summary>
        Never
    }

    public enum HAlign
    {
        Default,
        Left,
        Center,
        Right
    }

    public enum VAlign
    {
        Default,
        Top,
        Middle,
        Bottom
    }

    public enum GradientStyle
    {
        None,
        /// <summary>From BackColor on the left to BackColor2 on the right.</summary>
        Horizontal
    }
}
