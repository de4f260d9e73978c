/*
 * Serializable snapshot of an unfinished match: score, gift state, the ring layouts, chain values,
 * the pending brush and the trash price (250 by default).
 */
using System;

[Serializable]
public class MatchSetup
{
    public int matchScore;
    public bool matchThereIsGift;
    public bool matchGiftOpened;
    public int matchGiftIndex;
    public int matchGiftScore;
    public int[,] matchSavedRing;
    public int[,] matchSavedUpcomingRing;
    public int matchChainLength;
    public int matchChainScore;
    public int[] matchDroppedRing = new int[4];
    public bool matchBrushWillBeUsed;
    public int matchTrashPrice = 250;
}
