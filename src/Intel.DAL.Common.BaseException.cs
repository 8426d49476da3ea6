using System.Runtime.Serialization;

namespace Intel.DAL.Common.BaseException
{
    #region ItpIIBaseException

    /// <summary>
    /// Base of the library's exceptions, so one catch of it takes every builder exception.
    /// </summary>
    [System.Serializable]
    public class ItpIIBaseException : System.Exception
    {
        public ItpIIBaseException(string strMsg) : base(strMsg) { }

        public ItpIIBaseException(string strMsg, System.Exception innerException) : base(strMsg, innerException) { }

        protected ItpIIBaseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    #endregion
}
