/*
 * Holds the shared state for validating one Property: the property given to the constructor, plus
 * a validity flag and error message that derived classes set through protected setters.
 */
using System.Diagnostics;

namespace RalleRex.Data
{
    /// <summary>Property validation summary</summary>
    internal class PropertyValidation
    {
        #region Member variables

        /// <summary>Check the validity</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsValid = true;

        /// <summary>Verification error message</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mValidationMessage = "";

        #endregion //Member variables

        #region Constructor

        public PropertyValidation(Property oProperty)
        {
            Property = oProperty;
        }

        #endregion //Constructor

        #region Property

        /// <summary>
        /// Only the constructor assigns this; derived classes can read it.
        /// </summary>
        protected Property Property
        {
            get;
            private set;
        }

        /// <summary>Check the validity</summary>
        public bool IsValid
        {
            get { return mIsValid; }
            protected set
            {
                // Marking the result valid clears the message so no stale error text remains;
                // setting false leaves the message as it is, so it can be assigned in either
                // order.
                if (value)
                {
                    ValidationMessage = "";
                }
                mIsValid = value;
            }
        }

        /// <summary>Verification error message</summary>
        public string ValidationMessage
        {
            get { return mValidationMessage; }
            protected set { mValidationMessage = value; }
        }

        #endregion //Property
    }
}
