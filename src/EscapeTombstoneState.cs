/*
 * Holds one integer state in a data contract, so it can be serialized through the State member.
 */
using System.Runtime.Serialization;

namespace Escape
{
    [DataContract]
    public class EscapeTombstoneState
    {
        [DataMember]
        public int State
        {
            get { return m_iState; }
            set { m_iState = value; }
        }

        /// <summary>
        /// A new instance reports -1 until setupData or the State setter writes a value.
        /// </summary>
        private int m_iState = -1;

        ///////////////////////////////////////
        // Constructor and Helper Functions ///
        ///////////////////////////////////////
        #region Constructor and Helper Functions

        public EscapeTombstoneState()
        {
            
        }

        public void setupData(int iState)
        {
            m_iState = iState;
        }

        #endregion
    }
}
