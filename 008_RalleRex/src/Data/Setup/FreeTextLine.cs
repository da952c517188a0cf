/*
 * Represents a setup line holding free text, whose line type is fixed to the free-text kind.
 */
using System;
using System.Diagnostics;

namespace RalleRex.Data.Setup
{
    [Serializable]
    [DebuggerDisplay("{ToString(),nq}", Type = "{GetType().Name,nq}")]
    public class FreeTextLine : ISetupLine
    {
        public LineTypes Type => LineTypes.FreeText; 

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String mText = "";
        public String Text
        {
            get { return mText; }
            set { mText = value; }
        }

        public FreeTextLine(String szText)
        {
            Text = szText;
        }
        /// <summary>
        /// Shows the type, a colon and the text in double quotes; the debugger display uses this
        /// string.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}: \"{1}\"", Type.ToString(), Text);
        }
    }
}
