/*
 * Base class for objects that can be switched one way into a read-only state; CheckReadOnly lets
 * subclasses refuse changes once frozen, and OnReadOnlyChanged lets them react.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public abstract class FreezableObject
    {
        private bool _isReadOnly = false;

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }
        /// <summary>
        /// Calling this again on a frozen object raises OnReadOnlyChanged again; nothing sets the
        /// flag back to false.
        /// </summary>
        public void MakeReadOnly()
        {
            _isReadOnly = true;
            OnReadOnlyChanged();
        }
        protected void CheckReadOnly()
        {
            if (IsReadOnly)
            {
                throw new InvalidOperationException(
                    "object instance is read only.");
            }
        }
        protected virtual void OnReadOnlyChanged()
        {
        }
    }

}
