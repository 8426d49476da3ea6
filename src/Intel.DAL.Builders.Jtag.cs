using System.Collections.Generic;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Common.BaseException;
using Intel.DAL.Common.BinaryUtilities;
using System.Runtime.Serialization;

namespace Intel.DAL.Builders
{

	#region JtagTapDalBaseException

    /// <summary>
    /// Base Exception for all Jtag Tap Exceptions
    /// </summary>
    [System.Serializable]
    public class BuilderJtagBaseException : ItpIIBaseException
    {
        /// <summary>
        /// Every builder JTAG exception derives from this type, so one catch of
        /// BuilderJtagBaseException handles all of them. It in turn derives from
        /// ItpIIBaseException, so a catch of that type also takes these.
        /// </summary>
        public BuilderJtagBaseException(string strMsg) : base(strMsg) { }
        /// <summary>
        /// Keeps the original exception as InnerException, so its type and stack trace survive the
        /// wrap.
        /// </summary>
        public BuilderJtagBaseException(string strMsg, System.Exception innerException) : base(strMsg, innerException) { }

        /// <summary>
        /// The serialization pattern that goes with [Serializable] needs this constructor: the
        /// runtime calls it when rebuilding the exception from SerializationInfo, and
        /// deserialization fails without it.
        /// </summary>
        protected BuilderJtagBaseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    #endregion

    #region WrongDestStateException
    /// <summary>
    /// Exception that is thrown when a wrong state is being requested to go to
    /// </summary>
    [System.Serializable]
    public class WrongDestStateException : BuilderJtagBaseException
    {
        /// <summary>
        /// Only a message constructor is offered here and in every exception below, so none of them
        /// can carry a cause. Wrapping another exception needs BuilderJtagBaseException itself.
        /// </summary>
        public WrongDestStateException(string strError) : base(strError) { }

        /// <summary>
        /// Constructors are not inherited, so each derived exception must declare its own
        /// serialization constructor and chain it to the base one. Dropping it from any type below
        /// breaks deserialization of that type even though the base still has one.
        /// </summary>
        protected WrongDestStateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    #endregion

    #region RdpiIsNotAvailableException
    /// <summary>
    /// Exception that is thrown when a IBuilderJtag.Mark is called but there is no RDPI pin connected on this platform
    /// </summary>
    [System.Serializable]
    public class RdpiIsNotAvailableException : BuilderJtagBaseException
    {
        public RdpiIsNotAvailableException(string strError) : base(strError) { }

        protected RdpiIsNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    #endregion

    #region ScanLengthLimitExceedException
    /// <summary>
    /// Exception that is thrown when the current scan length is bigger than the maximum limit.
    /// </summary>
    [System.Serializable]
    public class ScanLengthLimitExceedException : BuilderJtagBaseException
    {
        public ScanLengthLimitExceedException(string strError) : base(strError) { }

        protected ScanLengthLimitExceedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    #endregion

    #region TdiDataIsWrongException
    /// <summary>
    /// Exception that is thrown when the Tdi data length is not equal with the scan count
    /// </summary>
    [System.Serializable]
    public class TdiDataIsWrongException : BuilderJtagBaseException
    {
        public TdiDataIsWrongException(string strError) : base(strError) { }

        protected TdiDataIsWrongException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    #endregion

    #region InvalidDrLengthException

    /// <summary>
    /// Exception that is thrown when the DR length is invalid
    /// </summary>
    [System.Serializable]
    public class InvalidDrLengthException : BuilderJtagBaseException
    {
        public InvalidDrLengthException(string strError)
            : base(strError) { }

        protected InvalidDrLengthException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

    #endregion

    #region InvalidDeviceNodeException
    /// <summary>
    /// Exception that is thrown when an Invalid device node is detected.
    /// </summary>
    [System.Serializable]
    public class InvalidDeviceNodeException : BuilderJtagBaseException
    {
        public InvalidDeviceNodeException(string strError)
            : base(strError) { }

        protected InvalidDeviceNodeException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
    #endregion

    #region MarkRepeatTimeOutException
    /// <summary>
    /// This execption is thrown when the builder fails to find the RDPI pulse(TimeOut).
    /// </summary>
    [System.Serializable]
    public class MarkRepeatTimeOutException : BuilderJtagBaseException
    {
        public MarkRepeatTimeOutException(string strError)
            : base(strError) { }

        protected MarkRepeatTimeOutException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
    #endregion

	//Enums
    #region EJtagState

    /// <summary>
    /// Enum that describes all possible Tap states.
    /// </summary>
    public enum EJtagState
    {
        /// <summary>
        /// The values are implicit: TLR is 0 and each following member is one higher, up to PauDR
        /// at 15. Inserting or reordering members renumbers every later state, which matters
        /// wherever a state is cast to an integer or stored.
        /// </summary>
        TLR,
        RTI,
        ShfIR,
        ShfDR,
        SelIR,
        SelDR,
        CapIR,
        CapDR,
        Ex1IR,
        Ex1DR,
        Ex2IR,
        Ex2DR,
        UpdIR,
        UpdDR,
        PauIR,
        PauDR
    };
    #endregion

    #region EWait

    /// <summary>
    /// description of wait modes supported by JTAG builder
    /// </summary>
    public enum EWait
    {
        /// <summary>
        /// The values are implicit: COUNT is 0, up to TRIG_OR_TIMEOUT at 3. Appending a new mode
        /// keeps the existing numbers, but reordering does not. A mode is passed together with a
        /// number, the count in GoToState or the iterations in Mark.
        /// </summary>
        COUNT,
        CNT_OR_TRIG,
        CNT_AND_TRIG,
        TRIG_OR_TIMEOUT
    }

    #endregion

	//Interfaces
    #region IBuilderJtag

    /// <summary>
    /// description of the JTAG interface, 
    /// </summary>
    public interface IBuilderJtag : System.IDisposable
    {
        /// <summary>
        /// Go the specified state.
        /// </summary>
        /// <param name="eJtagState">required state</param>
        /// <param name="count">tck counter</param>
        /// <param name="eWait">description of wait mode.</param>
        [SchemaGenerationFlags(true, false)]
        void GoToState(EJtagState eJtagState, uint count, EWait eWait);

        /// <summary>
        /// Go specified state and end task for sequencer execute
        /// </summary>
        /// <param name="eJtagState">required state</param>
        void GoToStateAndEndTaskInPause(EJtagState eJtagState);

        /// <summary>
        /// Go to the state and shift the required bit sequence.
        /// </summary>
        /// <param name="eJtagState">required state</param>
        /// <param name="count">tck counter</param>
        /// <param name="data">the data we want to shift in</param>
        /// <param name="collectTdo">should we collect the TDO data</param>
        void Shift(EJtagState eJtagState, uint count, BitData data, bool collectTdo);

        /// <summary>
        /// Go to the state and shift the required bit sequence, and return the padding bits.
        /// </summary>
        /// <param name="eJtagState">required state</param>
        /// <param name="count">tck counter</param>
        /// <param name="data">the data we want to shift in</param>
        /// <param name="collectTdo">should we collect the TDO data</param>
        /// <param name="padding">number of padding bits</param>
        void Shift(EJtagState eJtagState, uint count, BitData data, bool collectTdo, out int padding);

        /// <summary>
        /// Go the specified state and write in the data. In this function the count should equal the bit count in the data, we cannot count the padding bits.
        /// </summary>
        /// <param name="eJtagState">required state</param>
        /// <param name="count">tck counter</param>
        /// <param name="dataIn">input data to write to the replace buffer</param>
        /// <param name="dataMask">The mask for the input data.</param>
        /// <param name="collectTdo">should we collect the TDO data</param>
        void ShiftReplace(EJtagState eJtagState, uint count, BitData dataIn, BitData dataMask, bool collectTdo);

        /// <summary>
        /// Go to the state and write the data to the save buffer.
        /// </summary>
        /// <param name="eJtagState">required state</param>
        /// <param name="count">Tdi count</param>
        /// <param name="dataIn">input Tdi data</param>
        /// <param name="collectTdo">should we collect the TDO data</param>
        void ShiftSave(EJtagState eJtagState, uint count, BitData dataIn, bool collectTdo);

        /// <summary>
        /// Go to the state and restore data to the restore buffer.
        /// </summary>
        /// <param name="eJtagState">required state</param>
        /// <param name="count">tck counter</param>
        /// <param name="dataMask">The mask for the restore data.</param>
        /// <param name="collectTdo">wheather tdo data need to be passed.</param>
        void ShiftRestore(EJtagState eJtagState, uint count, BitData dataMask, bool collectTdo);

        /// <summary>
        /// Go to the state and shift the required bit sequence.
        /// </summary>
        /// <param name="eJtagState">required state</param>
        /// <param name="bdDataIn">the data we want to shift in</param>
        /// <param name="bCollectTdo">should we collect the TDO data</param>
        void ShiftAuto(EJtagState eJtagState, BitData bdDataIn, bool bCollectTdo);

        void SetMaxLength(int maxLength);
        /// <summary>
        /// Go to the state and Verify the required bit sequence.
        /// </summary>
        /// <param name="eJtagState">required state</param>
        /// <param name="u32Count">tck counter</param>
        /// <param name="bdDataIn">the data we want to shift in</param>
        /// <param name="bCollectTdo">should we collect the TDO data</param>
        void ShiftVerify(EJtagState eJtagState, uint u32Count, BitData bdDataIn, bool bCollectTdo);

        /// <summary>
        /// Unlike the other Shift overloads, this one takes no count. The scan length is not passed
        /// separately, so it can only come from the BitData items in the list.
        /// </summary>
        void Shift(EJtagState eJtagState, List<BitData> list_bdData, bool collectTdo);

        /// <summary>
        /// Go to the state and shift the required bit sequence without emulator.
        /// </summary>
        /// <param name="eJtagState">required state</param>
        /// <param name="count">tck counter</param>
        /// <param name="data">the data we want to shift in</param>
        /// <param name="collectTdo">should we collect the TDO data</param>
        void RawShift(EJtagState eJtagState, uint count, BitData data, bool collectTdo);

        /// <summary>
        /// Wait a certain number of iterations
        /// </summary>
        /// <param name="iterations">required iterations</param>
        /// <param name="eWait">Wait mode</param>
        void Mark(uint iterations, EWait eWait);

        /// <summary>
        /// Go to the state and Compare. This is an adaptive scan
        /// </summary>
        /// <param name="eJtagState">Required state</param>
        /// <param name="count">Count for this scan</param>
        /// <param name="shiftData">Data input</param>
        /// <param name="mask">Mask for shiftdata. This tells which bits we are interested in</param>
        /// <param name="value">Reference value, comparison will be made against this</param>
        /// <param name="collectTdo">Should we collect data on TDO</param>
        void ShiftCompare(EJtagState eJtagState, uint count, BitData shiftData, BitData mask, BitData value, bool collectTdo);

        /// <summary>
        /// Go to run Test/Idle
        /// </summary>
        void Return();
    }

    #endregion
}
