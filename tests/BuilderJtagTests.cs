/*
 * Checks BuilderJtag against a JtagProbe with an 8-bit IR, a 16-bit DR and no RDPI pin; xUnit
 * builds it anew for each test. The probe's register keeps what was shifted in and puts out bit 0
 * first, so a scan reads back the bits of the scan before it, and most checks rely on that.
 * LastTdo shows only scans whose collectTdo is true. The Mark tests build their own probes with a
 * 1-bit IR, an 8-bit DR and a chosen RDPI time.
 */
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Common.BinaryUtilities;
using Stubs;
using static Intel.DAL.Builders.EJtagState;

namespace Intel.DAL.Builders.Tests
{
    public class BuilderJtagTests
    {
        private readonly JtagProbe m_probe = new JtagProbe(8, 16, -1);
        private readonly BuilderJtag m_builder;

        public BuilderJtagTests()
        {
            m_builder = new BuilderJtag(m_probe);
        }

        private static BitData Bits(uint u32Count, ulong u64Value) => new BitData(u32Count, u64Value);

        private ulong LastTdo => m_builder.TdoData[^1].ToUInt64();

        [Fact]
        public void MovesToStableStatesAndReturns()
        {
            // Count 0 with COUNT clocks nothing after the move.
            m_builder.GoToState(PauDR, 0, EWait.COUNT);
            Assert.Equal(PauDR, m_probe.State);
            m_builder.GoToStateAndEndTaskInPause(PauIR);
            Assert.Equal(PauIR, m_probe.State);
            m_builder.Return();
            Assert.Equal(RTI, m_probe.State);
            Assert.Throws<WrongDestStateException>(() => m_builder.GoToState(Ex1DR, 0, EWait.COUNT));
            Assert.Throws<WrongDestStateException>(() => m_builder.GoToStateAndEndTaskInPause(RTI));
            // PauDR is not a shift state, so Scan throws before any TCK.
            Assert.Throws<WrongDestStateException>(() => m_builder.ShiftAuto(PauDR, Bits(1, 0), false));
        }

        [Fact]
        public void ShiftPadsDataAndReadsBackTheRegister()
        {
            m_builder.Shift(ShfIR, 8, Bits(8, 0xA5), false);
            // 0xF fills bits 0 to 3 and twelve 0 bits pad the rest, leaving 0x000F.
            m_builder.Shift(ShfDR, 16, Bits(4, 0xF), false, out int padding);
            Assert.Equal(12, padding);
            m_builder.ShiftAuto(ShfDR, Bits(16, 0), true);
            Assert.Equal(0xFUL, LastTdo);
            m_builder.Shift(ShfIR, 8, Bits(8, 0), true);
            Assert.Equal(0xA5UL, LastTdo);
            Assert.Equal(Ex1IR, m_probe.State);
            Assert.Throws<TdiDataIsWrongException>(() => m_builder.Shift(ShfDR, 4, Bits(5, 0), false));
        }

        [Fact]
        public void ListShiftIsOneScanAndRawShiftsGoOnWithIt()
        {
            // This is one scan that leaves 0xABCD and ends in Ex1DR; the first RawShift returns to
            // ShfDR and reads the low byte 0xCD, and the second reads 0xAB without moving.
            m_builder.Shift(ShfDR, new List<BitData> { Bits(8, 0xCD), Bits(8, 0xAB) }, false);
            m_builder.RawShift(ShfDR, 8, Bits(8, 0), true);
            m_builder.RawShift(ShfDR, 8, Bits(8, 0), true);
            Assert.Equal(0xABUL, LastTdo);
            Assert.Equal(0xCDUL, m_builder.TdoData[0].ToUInt64());
            Assert.Equal(ShfDR, m_probe.State);
        }

        [Fact]
        public void ReplaceKeepsUnmaskedBitsAndRestoreBringsBackTheSaved()
        {
            m_builder.ShiftAuto(ShfDR, Bits(16, 0xABCD), false);
            // Save reads 0xABCD and leaves 0xFFFF; replace keeps the high byte 0xFF under mask 0
            // and takes 0x55 below it.
            m_builder.ShiftSave(ShfDR, 16, Bits(16, 0xFFFF), false);
            m_builder.ShiftReplace(ShfDR, 16, Bits(16, 0x5555), Bits(16, 0x00FF), false);
            m_builder.ShiftRestore(ShfDR, 16, Bits(16, 0x0F0F), true);
            Assert.Equal(0xFF55UL, LastTdo);
            m_builder.ShiftAuto(ShfDR, Bits(16, 0), true);
            Assert.Equal(0xFB5DUL, LastTdo);
            Assert.Throws<TdiDataIsWrongException>(() => m_builder.ShiftReplace(ShfDR, 8, Bits(16, 0), Bits(16, 0), false));
        }

        [Fact]
        public void CompareChecksMaskedBitsAndVerifyEveryBit()
        {
            m_builder.ShiftAuto(ShfDR, Bits(16, 0xABCD), false);
            // TDO is 0xABCD, and only the masked high byte is compared, so the low byte of value
            // does not count; the register becomes 0xAB00.
            m_builder.ShiftCompare(ShfDR, 16, Bits(16, 0xAB00), Bits(16, 0xFF00), Bits(16, 0xAB11), false);
            m_builder.ShiftVerify(ShfDR, 16, Bits(16, 0xAB00), false);
            var ex = Assert.Throws<BuilderJtagBaseException>(() => m_builder.ShiftVerify(ShfDR, 16, Bits(16, 0xAB01), false));
            Assert.Contains("bit 0", ex.Message);
        }

        [Theory]
        [InlineData(EWait.COUNT, -1, 0x0FUL)]
        [InlineData(EWait.CNT_OR_TRIG, 22, 0x3FUL)]
        [InlineData(EWait.CNT_OR_TRIG, 1000, 0x0FUL)]
        [InlineData(EWait.CNT_AND_TRIG, 22, 0x0FUL)]
        [InlineData(EWait.TRIG_OR_TIMEOUT, 22, 0x3FUL)]
        public void MarkClocksUntilItsModeEnds(EWait eWait, int rdpiAfter, ulong expectedDr)
        {
            // 20 TCKs reach ShfDR for the Mark; each of its TCKs shifts a 0 into the DR.
            var probe = new JtagProbe(1, 8, rdpiAfter);
            var builder = new BuilderJtag(probe);
            builder.Shift(ShfDR, 8, Bits(8, 0xFF), false);
            // With rdpiAfter 22, RDPI is high after the second Mark TCK, so modes that stop on a
            // trigger shift in two 0s (0x3F) and the others four (0x0F).
            builder.GoToState(ShfDR, 4, eWait);
            builder.Shift(ShfDR, 8, Bits(8, 0), true);
            Assert.Equal(expectedDr, builder.TdoData[0].ToUInt64());
        }

        [Theory]
        [InlineData(EWait.CNT_OR_TRIG, -1, typeof(RdpiIsNotAvailableException))]
        [InlineData(EWait.CNT_AND_TRIG, 1000, typeof(MarkRepeatTimeOutException))]
        [InlineData(EWait.TRIG_OR_TIMEOUT, 1000, typeof(MarkRepeatTimeOutException))]
        public void MarkFailsWithoutRdpi(EWait eWait, int rdpiAfter, Type exceptionType)
        {
            // Straight after the reset, Mark clocks in TLR; with RDPI at 1000, no pulse comes
            // within 4 TCKs.
            Assert.Throws(exceptionType, () => new BuilderJtag(new JtagProbe(1, 8, rdpiAfter)).Mark(4, eWait));
        }

        [Fact]
        public void SetMaxLengthLimitsTheScan()
        {
            m_builder.SetMaxLength(8);
            m_builder.Shift(ShfDR, 8, Bits(8, 0), false);
            // The length limit is checked before the data length, so 9 > 8 throws even though the
            // data fits.
            Assert.Throws<ScanLengthLimitExceedException>(() => m_builder.Shift(ShfDR, 9, Bits(8, 0), false));
        }
    }
}
