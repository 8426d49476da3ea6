/*
 * Drives a JtagProbe one TCK at a time through the TAP state table, and defines an attribute that
 * carries two flags. BuilderJtag keeps its own copy of the TAP state, and Step moves that copy and
 * the probe on by the same NextState table. Every shift ends in Scan, which checks the request,
 * lets MoveTo clock the shortest TMS path into the shift state, shifts the bits and may append
 * their TDO to TdoData. ShiftSave keeps the bits it read for a later ShiftRestore.
 */
using System.Collections.Generic;
using Intel.DAL.Common.BinaryUtilities;
using Stubs;

namespace Intel.DAL.Builders.Private.LogicalBuilders
{
    #region SchemaGenerationFlagsAttribute

    /// <summary>
    /// Marks a builder method with two schema generation flags; nothing in this library reads them.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class SchemaGenerationFlagsAttribute : System.Attribute
    {
        public SchemaGenerationFlagsAttribute(bool bFirstFlag, bool bSecondFlag)
        {
            FirstFlag = bFirstFlag;
            SecondFlag = bSecondFlag;
        }

        public bool FirstFlag { get; }

        public bool SecondFlag { get; }
    }

    #endregion

    #region BuilderJtag

    /// <summary>
    /// IBuilderJtag on a JTAG probe: each call runs at once, bit 0 first, TDI 0 while moving.
    /// </summary>
    public class BuilderJtag : IBuilderJtag
    {
        /// <summary>
        /// The IEEE 1149.1 state diagram: the next state of each EJtagState on TMS 0 and on TMS 1.
        /// </summary>
        private static readonly EJtagState[,] s_aeNextState =
        {
            { EJtagState.RTI, EJtagState.TLR },       // TLR
            { EJtagState.RTI, EJtagState.SelDR },     // RTI
            { EJtagState.ShfIR, EJtagState.Ex1IR },   // ShfIR
            { EJtagState.ShfDR, EJtagState.Ex1DR },   // ShfDR
            { EJtagState.CapIR, EJtagState.TLR },     // SelIR
            { EJtagState.CapDR, EJtagState.SelIR },   // SelDR
            { EJtagState.ShfIR, EJtagState.Ex1IR },   // CapIR
            { EJtagState.ShfDR, EJtagState.Ex1DR },   // CapDR
            { EJtagState.PauIR, EJtagState.UpdIR },   // Ex1IR
            { EJtagState.PauDR, EJtagState.UpdDR },   // Ex1DR
            { EJtagState.ShfIR, EJtagState.UpdIR },   // Ex2IR
            { EJtagState.ShfDR, EJtagState.UpdDR },   // Ex2DR
            { EJtagState.RTI, EJtagState.SelDR },     // UpdIR
            { EJtagState.RTI, EJtagState.SelDR },     // UpdDR
            { EJtagState.PauIR, EJtagState.Ex2IR },   // PauIR
            { EJtagState.PauDR, EJtagState.Ex2DR }    // PauDR
        };

        /// <summary>
        /// Step is the only caller of Clock, which keeps m_eState equal to the probe's state.
        /// </summary>
        private readonly JtagProbe m_probe;
        private EJtagState m_eState = EJtagState.TLR;
        /// <summary>
        /// With no SetMaxLength call there is no limit; a negative limit makes every scan fail in
        /// Scan, even one of 0 bits.
        /// </summary>
        private long m_maxLength = long.MaxValue;
        /// <summary>
        /// Holds 0 bits until ShiftSave runs, so a ShiftRestore before that throws unless count is
        /// 0.
        /// </summary>
        private BitData m_bdSave = new BitData(0, 0);

        /// <summary>
        /// Resets the TAP with five TCKs of TMS 1.
        /// </summary>
        public BuilderJtag(JtagProbe probe)
        {
            m_probe = probe;
            // Five TCKs of TMS 1 reach TLR from any state; the longest such path, from ShfDR
            // through Ex1DR, UpdDR, SelDR and SelIR, takes five.
            for (int i = 0; i < 5; i++)
            {
                Step(true, false);
            }
        }

        /// <summary>
        /// The TDO bits of each scan whose collectTdo is true, in order.
        /// </summary>
        public List<BitData> TdoData { get; } = new List<BitData>();

        internal static EJtagState NextState(EJtagState eJtagState, bool bTms)
        {
            // The row is the enum's numeric value and the column is TMS, so the row order must
            // follow the enum; the probe calls this too.
            return s_aeNextState[(int)eJtagState, bTms ? 1 : 0];
        }

        #region IBuilderJtag

        public void GoToState(EJtagState eJtagState, uint count, EWait eWait)
        {
            // Only these six states hold under a steady TMS (1 for TLR, 0 for the rest), which
            // Mark needs in order to clock in place.
            if (eJtagState != EJtagState.TLR && eJtagState != EJtagState.RTI && eJtagState != EJtagState.ShfIR
                && eJtagState != EJtagState.ShfDR && eJtagState != EJtagState.PauIR && eJtagState != EJtagState.PauDR)
            {
                throw new WrongDestStateException("The TAP cannot stay in " + eJtagState);
            }
            MoveTo(eJtagState);
            // With CNT_AND_TRIG or TRIG_OR_TIMEOUT, a count of 0 always throws, because no TCK is
            // clocked to see RDPI.
            Mark(count, eWait);
        }

        public void GoToStateAndEndTaskInPause(EJtagState eJtagState)
        {
            if (eJtagState != EJtagState.PauIR && eJtagState != EJtagState.PauDR)
            {
                throw new WrongDestStateException(eJtagState + " is not a pause state");
            }
            MoveTo(eJtagState);
        }

        public void Shift(EJtagState eJtagState, uint count, BitData data, bool collectTdo)
        {
            Scan(eJtagState, count, data, null, true, collectTdo);
        }

        public void Shift(EJtagState eJtagState, uint count, BitData data, bool collectTdo, out int padding)
        {
            Scan(eJtagState, count, data, null, true, collectTdo);
            // This cannot go negative, because Scan already threw if the data was longer than
            // count; 4 data bits in a 16-bit scan give 12.
            padding = (int)(count - data.BitCount);
        }

        public void ShiftReplace(EJtagState eJtagState, uint count, BitData dataIn, BitData dataMask, bool collectTdo)
        {
            // Unlike Shift there is no padding; Scan reads dataMask at each of the count bits, so
            // the mask needs at least count bits too.
            if (count != dataIn.BitCount)
            {
                throw new TdiDataIsWrongException("Count " + count + " is not the data's bit count");
            }
            Scan(eJtagState, count, dataIn, dataMask, true, collectTdo);
        }

        public void ShiftSave(EJtagState eJtagState, uint count, BitData dataIn, bool collectTdo)
        {
            // The TDO of this scan is the register's content before it.
            m_bdSave = Scan(eJtagState, count, dataIn, null, true, collectTdo);
        }

        public void ShiftRestore(EJtagState eJtagState, uint count, BitData dataMask, bool collectTdo)
        {
            // Saved bits go back where dataMask is 1, and the register keeps its own bits where it
            // is 0; saved 0xABCD, current 0xFF55 and mask 0x0F0F give 0xFB5D.
            ShiftReplace(eJtagState, count, m_bdSave, dataMask, collectTdo);
        }

        public void ShiftAuto(EJtagState eJtagState, BitData bdDataIn, bool bCollectTdo)
        {
            Shift(eJtagState, bdDataIn.BitCount, bdDataIn, bCollectTdo);
        }

        public void SetMaxLength(int maxLength)
        {
            m_maxLength = maxLength;
        }

        public void ShiftVerify(EJtagState eJtagState, uint u32Count, BitData bdDataIn, bool bCollectTdo)
        {
            // The data doubles as the expected TDO, so on a register count bits long this passes
            // only if the register already held that value.
            ShiftCompare(eJtagState, u32Count, bdDataIn, null, bdDataIn, bCollectTdo);
        }

        public void Shift(EJtagState eJtagState, List<BitData> list_bdData, bool collectTdo)
        {
            uint u32Count = 0;
            foreach (BitData bdData in list_bdData)
            {
                u32Count += bdData.BitCount;
            }
            var bdAll = new BitData(u32Count, 0);
            uint u32Bit = 0;
            foreach (BitData bdData in list_bdData)
            {
                for (uint i = 0; i < bdData.BitCount; i++)
                {
                    // Bit 0 of the first item goes first, so 8-bit items 0xCD and 0xAB form
                    // 0xABCD; an empty list still moves to the shift state for a 0-bit scan.
                    bdAll[u32Bit++] = bdData[i];
                }
            }
            Shift(eJtagState, u32Count, bdAll, collectTdo);
        }

        public void RawShift(EJtagState eJtagState, uint count, BitData data, bool collectTdo)
        {
            // There is no exit on the last bit, so the TAP stays in the shift state, and a
            // following RawShift there continues the same scan without moving.
            Scan(eJtagState, count, data, null, false, collectTdo);
        }

        public void Mark(uint iterations, EWait eWait)
        {
            if (eWait != EWait.COUNT && !m_probe.HasRdpi)
            {
                throw new RdpiIsNotAvailableException("No RDPI pin for " + eWait);
            }
            bool bStopOnTrigger = eWait == EWait.CNT_OR_TRIG || eWait == EWait.TRIG_OR_TIMEOUT;
            bool bTriggered = false;
            // The trigger is tested before each TCK and RDPI is read after it, so the stopping
            // modes end on the first TCK that sees RDPI high.
            for (uint i = 0; i < iterations && !(bStopOnTrigger && bTriggered); i++)
            {
                // TMS 1 holds TLR and TMS 0 holds the other allowed states; in a shift state each
                // TCK also shifts a 0 in.
                Step(m_eState == EJtagState.TLR, false);
                bTriggered |= m_probe.Rdpi;
            }
            // CNT_OR_TRIG does not fail when RDPI never rises; CNT_AND_TRIG clocks every TCK and
            // fails only if no pulse was seen at any of them.
            if (!bTriggered && (eWait == EWait.CNT_AND_TRIG || eWait == EWait.TRIG_OR_TIMEOUT))
            {
                throw new MarkRepeatTimeOutException("No RDPI pulse in " + iterations + " TCKs");
            }
        }

        /// <summary>
        /// Shifts shiftData; where the mask bit is 1 (every bit where mask is null), the TDO bit must
        /// equal value's.
        /// </summary>
        public void ShiftCompare(EJtagState eJtagState, uint count, BitData shiftData, BitData mask, BitData value, bool collectTdo)
        {
            // The scan runs, and may be collected, before the check, so a failing compare has
            // already changed the register.
            BitData bdTdo = Scan(eJtagState, count, shiftData, null, true, collectTdo);
            for (uint i = 0; i < count; i++)
            {
                // value, and mask when given, need at least count bits.
                if ((mask == null || mask[i]) && bdTdo[i] != value[i])
                {
                    throw new BuilderJtagBaseException("TDO bit " + i + " is " + bdTdo[i] + ", not " + value[i]);
                }
            }
        }

        public void Return()
        {
            // COUNT with 0 TCKs needs no RDPI pin, so this call only moves the TAP to RTI.
            GoToState(EJtagState.RTI, 0, EWait.COUNT);
        }

        /// <summary>
        /// The builder holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        #region Private

        /// <summary>
        /// One TCK: clocks the probe and moves the kept state along the same table.
        /// </summary>
        private void Step(bool bTms, bool bTdi)
        {
            m_probe.Clock(bTms, bTdi);
            m_eState = NextState(m_eState, bTms);
        }

        /// <summary>
        /// Clocks the shortest TMS path from the current state to eTarget.
        /// </summary>
        private void MoveTo(EJtagState eTarget)
        {
            var aePrevious = new EJtagState?[16];
            // The start state marks itself as visited, and the walk back stops there; if the TAP
            // is already in eTarget, no TCK is clocked.
            aePrevious[(int)m_eState] = m_eState;
            var queue = new Queue<EJtagState>();
            queue.Enqueue(m_eState);
            // This is a breadth-first search over the two TMS edges, TMS 0 first, so the first
            // path found is a shortest one; TLR to ShfDR is TMS 0, 1, 0, 0 through RTI, SelDR and
            // CapDR.
            while (aePrevious[(int)eTarget] == null)
            {
                EJtagState eFrom = queue.Dequeue();
                foreach (bool bTms in new[] { false, true })
                {
                    EJtagState eTo = NextState(eFrom, bTms);
                    if (aePrevious[(int)eTo] == null)
                    {
                        aePrevious[(int)eTo] = eFrom;
                        queue.Enqueue(eTo);
                    }
                }
            }
            var stackTms = new Stack<bool>();
            for (EJtagState e = eTarget; e != m_eState; e = aePrevious[(int)e].Value)
            {
                // Walking back from eTarget gives the TMS bits last first, and the stack turns
                // them around; a bit is 1 when TMS 1 from the previous state leads to e.
                stackTms.Push(NextState(aePrevious[(int)e].Value, true) == e);
            }
            while (stackTms.Count > 0)
            {
                Step(stackTms.Pop(), false);
            }
        }

        /// <summary>
        /// Shifts count bits of bdTdi, padded with 0s; where bdMask has a 0 the TDO bit goes back in.
        /// With bExit the last bit goes with TMS 1. Returns the TDO bits.
        /// </summary>
        private BitData Scan(EJtagState eJtagState, uint count, BitData bdTdi, BitData bdMask, bool bExit, bool bCollectTdo)
        {
            if (eJtagState != EJtagState.ShfIR && eJtagState != EJtagState.ShfDR)
            {
                throw new WrongDestStateException("Cannot shift in " + eJtagState);
            }
            if (count > m_maxLength)
            {
                throw new ScanLengthLimitExceedException("Scan of " + count + " bits exceeds " + m_maxLength);
            }
            if (bdTdi.BitCount > count)
            {
                throw new TdiDataIsWrongException("Data longer than count " + count);
            }
            // From Ex1DR this takes TMS 0, 1, 0 through PauDR and Ex2DR, a path that passes
            // neither CapDR nor UpdDR.
            MoveTo(eJtagState);
            var bdTdo = new BitData(count, 0);
            for (uint i = 0; i < count; i++)
            {
                // TDO is read before the TCK, because the clock shifts this bit out of the
                // register.
                bdTdo[i] = m_probe.Tdo;
                // A mask bit of 0 feeds the TDO bit back in, so a register count bits long keeps
                // that bit; past the data's length the bit is 0.
                bool bTdi = bdMask != null && !bdMask[i] ? bdTdo[i] : i < bdTdi.BitCount && bdTdi[i];
                Step(bExit && i + 1 == count, bTdi);
            }
            if (bCollectTdo)
            {
                // This happens even for a 0-bit scan, which adds an empty entry.
                TdoData.Add(bdTdo);
            }
            return bdTdo;
        }

        #endregion
    }

    #endregion
}
