/*
 * Runs BuilderJtag against a JtagProbe target through each kind of scan. After each scan that
 * collects TDO, it prints the last TDO word and the probe's TAP state. The probe's register keeps
 * what was last shifted in, so each scan reads back what the scan before it left.
 */
using System;
using System.Collections.Generic;
using Intel.DAL.Builders;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Common.BinaryUtilities;
using Stubs;
using static Intel.DAL.Builders.EJtagState;

// A target with an 8-bit IR and a 16-bit DR whose RDPI pin rises after 400 TCKs.
var probe = new JtagProbe(8, 16, 400);
var builder = new BuilderJtag(probe);
// Reads the newest TdoData entry, so it is only called after a scan with collectTdo true.
void Print(string strWhat) => Console.WriteLine($"{strWhat}: TDO 0x{builder.TdoData[builder.TdoData.Count - 1].ToUInt64():X}, state {probe.State}");

builder.Shift(ShfIR, 8, new BitData(8, 0xA5), false);
builder.Shift(ShfIR, 8, new BitData(8, 0), true);
Print("IR read back");
builder.ShiftAuto(ShfDR, new BitData(16, 0x1234), false);
builder.Shift(ShfDR, 16, new BitData(4, 0xF), true, out int padding);
Print($"DR read back; 0xF padded with {padding} bits");
builder.Shift(ShfDR, new List<BitData> { new BitData(8, 0xCD), new BitData(8, 0xAB) }, true);
Print("list shift 0xCD, 0xAB");
builder.ShiftSave(ShfDR, 16, new BitData(16, 0xFFFF), true);
Print("save 0xFFFF");
builder.ShiftReplace(ShfDR, 16, new BitData(16, 0x5555), new BitData(16, 0x00FF), true);
Print("replace low byte with 0x55");
builder.ShiftRestore(ShfDR, 16, new BitData(16, 0xFFFF), true);
Print("restore");
builder.ShiftVerify(ShfDR, 16, new BitData(16, 0xABCD), true);
Print("verify 0xABCD");
builder.ShiftCompare(ShfDR, 16, new BitData(16, 0x1234), new BitData(16, 0xFF00), new BitData(16, 0xAB00), true);
Print("compare high byte with 0xAB");
builder.RawShift(ShfDR, 8, new BitData(8, 0x34), true);
Print("RawShift, low byte");
builder.RawShift(ShfDR, 8, new BitData(8, 0x12), true);
Print("RawShift, high byte");
// By now 201 TCKs have run: 5 for the reset, then each scan's moves and bits. RDPI is high from
// TCK 400, so this Mark stops after 199 TCKs, and TMS 0 keeps the TAP in ShfDR.
builder.Mark(1000, EWait.CNT_OR_TRIG);
Console.WriteLine($"Mark on RDPI: RDPI {probe.Rdpi}, state {probe.State}");
builder.Return();
Console.WriteLine($"Return: state {probe.State}");
