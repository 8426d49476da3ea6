// Stand-in for the JTAG probe and the one-TAP target behind it, a device these machines lack.
// A register keeps what was last shifted into it (no capture or update values).
using Intel.DAL.Builders;
using Intel.DAL.Builders.Private.LogicalBuilders;

namespace Stubs
{
    public class JtagProbe
    {
        private readonly bool[] m_abIr;
        private readonly bool[] m_abDr;
        private readonly int m_rdpiAfter;
        private long m_tckCount;

        /// <param name="rdpiAfter">TCKs until RDPI goes high; below 0: no RDPI pin</param>
        public JtagProbe(int irLength, int drLength, int rdpiAfter)
        {
            m_abIr = new bool[irLength];
            m_abDr = new bool[drLength];
            m_rdpiAfter = rdpiAfter;
        }

        public EJtagState State { get; private set; } = EJtagState.TLR;

        public bool HasRdpi => m_rdpiAfter >= 0;

        public bool Rdpi => HasRdpi && m_tckCount >= m_rdpiAfter;

        public bool Tdo => ShiftRegister != null && ShiftRegister[0];

        private bool[] ShiftRegister => State == EJtagState.ShfIR ? m_abIr : State == EJtagState.ShfDR ? m_abDr : null;

        /// <summary>
        /// One TCK: the register in shift moves toward bit 0, TDI entering at the top; then TMS moves the TAP.
        /// </summary>
        public void Clock(bool tms, bool tdi)
        {
            bool[] abRegister = ShiftRegister;
            if (abRegister != null)
            {
                System.Array.Copy(abRegister, 1, abRegister, 0, abRegister.Length - 1);
                abRegister[abRegister.Length - 1] = tdi;
            }
            State = BuilderJtag.NextState(State, tms);
            m_tckCount++;
        }
    }
}
