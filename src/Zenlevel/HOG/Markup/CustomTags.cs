namespace Zenlevel.HOG.Markup
{
    using System;
    using System.Globalization;
    using UI;


    /// <summary>
    /// Defines a regular Unity text tag because 
    /// Markup text needs to know to ignore it.
    /// </summary>
    public class UnityRichTextTag : MarkupTag
    {
        /// <summary>
        /// Returning false keeps the tag text in the output string so the engine can render it.
        /// ProcessText does not add its length to the visible count.
        /// </summary>
        public override bool Hide
        {
            get { return false; }
        }

        internal override void ProcessElement(string name, string value)
        {
            // do nothing
        }
    }

    /// <summary>
    /// [Experimental] Allows for speed to be changed at a given animation point
    /// 
    /// The idea is for easing functions to work easily to affect
    /// the throughput of characters display per second.
    /// Currently, it assumes that 1. the easing function is a percentage value,
    /// a simple 1 to 0 (basically), and 2. it is a linear animation.
    /// </summary>
    public class SpeedTag : MarkupTag
    {
        public const string NAME = "speed";

        public SpeedTag()
        {
        }

        /// <summary>
        /// A non-positive endSpeed means a constant speed: End is set equal to Start.
        /// </summary>
        public SpeedTag(int at, float startSpeed, PennerEasingFunctions.Function easing, int endFrame, float endSpeed = -1.0f)
        {
            At = at;
            Start = startSpeed;
            End = endSpeed <= 0 ? Start : endSpeed;
            Easing = new MarkupEasing(easing, At, endFrame);
        }


        /// <summary>
        /// This is declared without override, so reading Value through a MarkupTag reference
        /// returns the base value null, not Start.
        /// </summary>
        public float Value
        {
            get { return Start; }
        }

        public float Start { get; set; }

        public float End { get; set; }

        public MarkupEasing Easing { get; set; }


        internal override void ProcessElement(string name, string value)
        {
            switch (name)
            {
                case NAME:
                    // Convert.ToSingle parses with the invariant culture and throws on text that is
                    // not a number, which aborts the whole ProcessText call.
                    Start = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    break;

                case "end":
                    End = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    break;

                case "ease":
                    // An end frame of -1 is passed when the easing comes from markup text. The tag
                    // text carries no end frame.
                    Easing = new MarkupEasing(value, At, -1);
                    break;
            }
        }

        /// <summary>
        /// This runs once after all name=value pairs are read, so the defaults never overwrite
        /// values given in the tag.
        /// </summary>
        internal override void Processed()
        {
            if (Easing == null)
                Easing = new MarkupEasing(PennerEasingFunctions.Function.Linear, At, -1);

            if (End <= 0)
                End = Start;
        }

        public override string ToString()
        {
            return string.Format("[SpeedTag] start:{0}, end:{1}, ease:({2})", Start, End, Easing);
        }
    }

    // [PAUSE]
    public class WaitTag : MarkupTag
    {
        public const string NAME = "wait";

        public WaitTag()
        {
        }

        public float Value { get; private set; }

        internal override void ProcessElement(string name, string value)
        {
            // Name is the key the tag was registered under, so this only matches when the
            // registered key is also the attribute name, as in <wait=0.5>.
            if (name == Name)
                Value = Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return string.Format("[WaitTag] wait:{0}s", Value);
        }
    }
}
