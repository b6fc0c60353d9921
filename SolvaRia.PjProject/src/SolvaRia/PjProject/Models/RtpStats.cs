/*
 * A plain value copy of one call's RTP counters, with sent and received packet counts and
 * lost-packet counts, filled from the native statistics struct.
 */
namespace SolvaRia.PjProject.Models;

public struct RtpStats
{
    public int TxPacketCount;
    public int RxPacketCount;
    public int TxPacketLossCount;
    public int RxPacketLossCount;

    public RtpStats(int txPacketCount, int rxPacketCount, int txPacketLossCount, int rxPacketLossCount)
    {
        TxPacketCount = txPacketCount;
        RxPacketCount = rxPacketCount;
        TxPacketLossCount = txPacketLossCount;
        RxPacketLossCount = rxPacketLossCount;
    }
}
