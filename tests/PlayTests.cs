/*
 * Checks the board rules by setting rings with the harness notation and dragging the next ring
 * onto cells. In that notation, "x y T o/i" places a ring of type T with outer and inner colours o
 * and i at column x, row y. R is regular, W rainbow, S stone and B bomb. Scores, queue slots,
 * coins and popups are read back from the game manager after each scripted drag or tap. Some tests
 * call game manager methods directly to pin down tables and caps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// The board is 5 by 5, indexed [x, y], with null for an empty cell.
    /// </summary>
    static RingObjectController At(int x, int y) => GameManager.instance.ringsOnBoard2D[x, y];

    static string Popup => MenuController.instance.currentPopup;

    // Drops the ring in slot 1 on the first empty cell and returns the ring that came to slot 1.
    static RingObjectController DropAnywhere()
    {
        // Scans cells row by row: column i % 5, row i / 5. It drops on the first empty cell, or
        // does nothing if the board is full.
        for (int i = 0; i < 25; i++)
            if (At(i % 5, i / 5) == null) { Session.Run("drag next " + i % 5 + " " + i / 5); break; }
        // After a drop the queue shifts, so slot 1 holds the ring that was in slot 2.
        return GameManager.instance.nextRing[1].GetComponent<RingObjectController>();
    }

    [Fact]
    public void ClassicGameStartsWithThreeApartRingsAndThreeUpcoming()
    {
        GameManager gm = Harness.Play("Classic");
        Assert.Equal(3, gm.ringsOnBoard.Count);
        foreach (RingObjectController a in gm.ringsOnBoard)
        {
            Assert.Equal(RingType.Regular, a.type);
            Assert.Empty(a.neighbors);
        }
        // Slots 1 to 3 hold the next rings. Only slot 1 can be dragged.
        for (int i = 1; i < 4; i++) Assert.Equal(RingType.Regular, gm.nextRing[i].GetComponent<RingObjectController>().type);
        Assert.True(gm.nextRing[1].GetComponent<Drag>().enabled);
        Assert.False(gm.nextRing[2].GetComponent<Drag>().enabled);
        Assert.Null(Popup);
    }

    [Fact]
    public void ArcadeGameStartsWithStonesTheTutorialOnceAndSpecialRings()
    {
        // Seed 6 makes the ten drops below draw a stone, a rainbow and a bomb.
        GameManager gm = Harness.Play("Arcade", "--seed", "6");
        Assert.Equal(3, gm.stonesOnBoard.Count);
        Assert.All(gm.ringsOnBoard, r => Assert.Equal(RingType.Stone, r.type));
        Assert.Equal("ArcadeTutorial", Popup);
        Session.Run("press ClosePopupArcadeTutorial");
        Assert.Null(Popup);
        HashSet<RingType> seen = new HashSet<RingType>();
        for (int i = 0; i < 10; i++) seen.Add(DropAnywhere().type);
        Assert.Contains(RingType.Stone, seen);
        Assert.Contains(RingType.Rainbow, seen);
        Assert.Contains(RingType.Bomb, seen);
        Session.Run("press OpenPopupPause");
        // Replay lays out new stones and does not show the arcade tutorial again.
        Session.Run("press Replay");
        Assert.Equal(3, GameManager.instance.stonesOnBoard.Count);
        Assert.Null(Popup);
    }

    [Fact]
    public void ADropScoresThreeAndMovesTheQueueOn()
    {
        GameManager gm = Harness.Play();
        Harness.Board("0 0 R1/0");
        Harness.Next("R2/3");
        GameObject second = gm.nextRing[2], third = gm.nextRing[3];
        Session.Run("drag next 4 4");
        // A drop without a match scores 3. The dropped ring keeps its outer colour 2 and inner
        // colour 3.
        Assert.Equal(3, gm.score);
        Assert.Equal(2, At(4, 4).outerRingColor);
        Assert.Equal(3, At(4, 4).innerCircleColor);
        Assert.Same(second, gm.nextRing[1]);
        Assert.Same(third, gm.nextRing[2]);
        Assert.True(gm.nextRing[1].GetComponent<Drag>().enabled);
        // Compared to three decimals, so slot 1's ring has moved into place.
        Assert.Equal(gm.nextRingTransform[1].position.x, gm.nextRing[1].transform.position.x, 3);
        Assert.Contains("score: 3 ", Session.Run("show"));
    }

    [Fact]
    public void MatchesNeedThreeInALineWithRainbowsAndStones()
    {
        GameManager gm = Harness.Play();
        Harness.Board("0 0 R1/0", "1 0 R1/0");
        Harness.Next("R1/0");
        // Three colour-1 rings in the row clear: 3 for the drop plus 15 for the match gives 18.
        Session.Run("drag next 2 0");
        Assert.Empty(gm.ringsOnBoard);
        Assert.Equal(18, gm.score);
        // A drop at (3, 3) between (3, 2) and (3, 4) completes a column, which clears just like a
        // row.
        Harness.Board("3 2 R2/0", "3 4 R2/0");
        Harness.Next("R2/0");
        Session.Run("drag next 3 3");
        Assert.Empty(gm.ringsOnBoard);
        // An L: two in the row and two in the column are two short lines, not one match of three.
        Harness.Board("1 0 R3/0", "2 1 R3/0");
        Harness.Next("R3/0");
        Session.Run("drag next 2 0");
        Assert.Equal(3, gm.ringsOnBoard.Count);
        // Three in the row and two in the column: only the row goes.
        Harness.Board("0 0 R3/0", "1 0 R3/0", "2 1 R3/0");
        Harness.Next("R3/0");
        Session.Run("drag next 2 0");
        Assert.Single(gm.ringsOnBoard);
        Assert.NotNull(At(2, 1));
        // A rainbow matches any colour, dropped or on the board; a stone beside a match cracks, then breaks.
        Harness.Board("0 0 R1/0", "1 0 R1/0");
        Harness.Next("W4/0");
        Session.Run("drag next 2 0");
        Assert.Empty(gm.ringsOnBoard);
        // The rainbow at (1, 0) completes the colour-5 row, and the stone at (1, 1) next to it
        // cracks. Three colour-2 drops down column 0 match at (0, 1) to (0, 3); (0, 1) is beside
        // the cracked stone, so it breaks.
        Harness.Board("0 0 R5/0", "1 0 W4/0", "1 1 S0/0");
        Harness.Next("R5/0");
        Session.Run("drag next 2 0");
        Assert.Equal(RingType.CrackedStone, At(1, 1).type);
        for (int y = 1; y < 4; y++)
        {
            Harness.Next("R2/0");
            Session.Run("drag next 0 " + y);
        }
        Assert.Empty(gm.ringsOnBoard);
        Assert.Empty(gm.stonesOnBoard);
    }

    [Fact]
    public void AnInnerCircleBecomesTheOuterRingAndChainsRoundsWithABonus()
    {
        GameManager gm = Harness.Play();
        // The (0, 0) ring had inner colour 3, so it stays with outer colour 3 and no inner circle.
        // Only the colour-1 parts cleared, scoring 3 for the drop plus 15.
        Harness.Board("0 0 R1/3", "1 0 R1/0");
        Harness.Next("R1/0");
        Session.Run("drag next 2 0");
        Assert.Equal(3, At(0, 0).outerRingColor);
        Assert.Equal(0, At(0, 0).innerCircleColor);
        Assert.Equal(3 + 15, gm.score);
        // Round 1: three blue rings; their green inner circles then make five in a row in round 2.
        Harness.Board("0 0 R1/2", "1 0 R1/2", "3 0 R2/0", "4 0 R2/0");
        Harness.Next("R1/2");
        Session.Run("drag next 2 0");
        Assert.Empty(gm.ringsOnBoard);
        Assert.Equal("+ 25", gm.bonusScoreText.text);
        // Running total: 18 from the first part, 3 for the drop, 15 for round 1, 90 for the five
        // in round 2, and a 25 chain bonus.
        Assert.Equal(18 + 3 + 15 + 90 + 25, gm.score);
    }

    [Fact]
    public void ABombClearsAroundItAndArmsABombAmongThem()
    {
        GameManager gm = Harness.Play();
        // The dropped colour 1 matches the bomb at (0, 1) and the ring at (1, 1). Every ring
        // around them goes, including the bomb at (1, 0) and (2, 0) beyond it. Only (4, 4), far
        // from the match, stays.
        Harness.Board("0 1 B1/0", "1 1 R1/0", "0 0 R3/0", "1 2 R4/0", "1 0 B5/0", "2 0 R2/0", "4 4 R5/0");
        Harness.Next("R1/0");
        Session.Run("drag next 2 1");
        Assert.Single(gm.ringsOnBoard);
        Assert.NotNull(At(4, 4));
    }

    [Fact]
    public void RandomnessRatesAndTheStoneCap()
    {
        GameManager gm = Harness.Play("Arcade");
        // The rate steps up with score. When the second argument is below the third the rate runs
        // 3 to 7; when it reaches the third the rate is 5 below 200 and 8 from 200.
        int[] scores = { 0, 199, 200, 400, 600, 999, 1000 };
        int[] rookie = { 3, 3, 4, 5, 6, 6, 7 }, seasoned = { 5, 5, 8, 8, 8, 8, 8 };
        for (int i = 0; i < scores.Length; i++)
        {
            Assert.Equal(rookie[i], gm.DetermineRandomnessRate(scores[i], 1999, 2000));
            Assert.Equal(seasoned[i], gm.DetermineRandomnessRate(scores[i], 2000, 2000));
        }
        // Counts stones in 200 draws. This is enough for a nonzero count whenever stones are
        // allowed.
        Func<int> stones = () =>
        {
            int n = 0;
            for (int i = 0; i < 200; i++) if (gm.DetermineRingType(0, 0, 2000) == RingType.Stone) n++;
            return n;
        };
        Assert.True(stones() > 0);
        // One stone queued still allows stones. Two stones queued stop them, and a regular ring
        // queued after them allows them again.
        gm.InstantiateNextRing(3, 0, 0, RingType.Stone);
        Assert.True(stones() > 0);
        gm.InstantiateNextRing(3, 0, 0, RingType.Stone);
        Assert.Equal(0, stones());
        gm.InstantiateNextRing(3, 0, 1, RingType.Regular);
        Assert.True(stones() > 0);
    }

    [Fact]
    public void GiftProgressMakesAGiftAtThreeHundredWithoutCarryOver()
    {
        GameManager gm = Harness.Play();
        gm.UpdateScore(290);
        Assert.Equal(290, gm.giftScore);
        Assert.False(gm.thereIsGift);
        // 290 + 20 passes 300 and makes a gift. The giftScore resets to 0 with no carry-over of
        // the extra 10, and it stays 0 while the gift waits.
        gm.UpdateScore(20);
        Assert.True(gm.thereIsGift);
        Assert.Equal(0, gm.giftScore);
        Assert.True(gm.giftBoxController.giftBoxOnImage.activeSelf);
        gm.UpdateScore(50);
        Assert.Equal(0, gm.giftScore);
    }

    [Fact]
    public void TrashCostsItsDoublingPriceAndTooFewCoinsSendTheRingBack()
    {
        GameManager gm = Harness.Play();
        Harness.Board();
        GameObject first = gm.nextRing[1], second = gm.nextRing[2];
        // The first trash costs 250 of the 500 coins and doubles the price to 500. The next ring
        // moves up to slot 1.
        Session.Run("drag next trash");
        Assert.True(first == null);
        Assert.Same(second, gm.nextRing[1]);
        Assert.Equal(250, gm.totalCoinCount);
        Assert.Equal(500, gm.trashPrice);
        Assert.Equal("500", gm.trashPriceText.text);
        // With 250 coins the 500 price is refused. NotEnoughCoins opens, no coins are taken and
        // the ring goes back to its slot 1 position.
        Session.Run("drag next trash");
        Assert.Equal("NotEnoughCoins", Popup);
        Assert.Equal(250, gm.totalCoinCount);
        Assert.Same(second, gm.nextRing[1]);
        Assert.Equal(gm.nextRingTransform[1].position.x, second.transform.position.x, 3);
        Assert.Equal(gm.nextRingTransform[1].position.y, second.transform.position.y, 3);
        Session.Run("press ClosePopupNotEnoughCoins");
        Session.Run("drag next 4 4");
        Assert.Equal(3, gm.score);
    }

    [Fact]
    public void TrashTutorialOpensOnTheFirstTapThenOnADoubleTap()
    {
        Harness.Play();
        // The first tap opens the tutorial. Later single taps 2.5 s apart do not, but two taps
        // with no wait between them open it again.
        Session.Run("tap trash");
        Assert.Equal("TrashTutorial", Popup);
        Session.Run("press ClosePopupTrashTutorial");
        Session.Run("wait 2.5");
        Session.Run("tap trash");
        Assert.Null(Popup);
        Session.Run("wait 2.5");
        Session.Run("tap trash");
        Assert.Null(Popup);
        Session.Run("tap trash");
        Assert.Equal("TrashTutorial", Popup);
    }

    // Fills the gift bar with a drop on an empty cell, opens the gift and closes its tutorial.
    static GiftController OpenGift(string tutorial, string cell)
    {
        // 297 plus the 3 for the drop reaches 300 and makes the gift.
        GameManager.instance.giftScore = 297;
        Session.Run("drag next " + cell);
        Assert.Contains("(ready)", Session.Run("show"));
        Session.Run("tap giftbox");
        Session.Run("wait 1");
        Assert.Equal(tutorial, Popup);
        // The close button name inserts "Gift", so HammerTutorial becomes
        // ClosePopupHammerGiftTutorial.
        Session.Run("press ClosePopup" + tutorial.Replace("Tutorial", "GiftTutorial"));
        return GameManager.instance.giftBoxController.GetComponentInChildren<GiftController>();
    }

    [Fact]
    public void AHammerBreaksARingThenABrushRepaintsOneIntoAMatch()
    {
        GameManager gm = Harness.Play();
        Harness.Board("0 0 R1/0", "1 0 R1/0", "2 0 R3/0", "3 3 R4/0");
        Assert.Equal("GoldenHammer(Clone)", OpenGift("HammerTutorial", "4 4").name);
        // The hammer removes the ring at (3, 3) and uses up the gift.
        Session.Run("drag gift 3 3");
        Assert.True(At(3, 3) == null);
        Assert.False(gm.thereIsGift);
        Assert.Equal("BlueBrush(Clone)", OpenGift("BrushTutorial", "4 2").name);
        int score = gm.score;
        // The brush repaints (2, 0) to match the two colour-1 rings. The match of three adds 15
        // and no drop score.
        Session.Run("drag gift 2 0");
        Assert.Equal(score + 15, gm.score);
        Assert.True(At(0, 0) == null && At(2, 0) == null);
        Assert.False(gm.thereIsGift);
    }

    [Fact]
    public void GiftUnlockIsFreeOnceThenCostsADoublingPrice()
    {
        GameManager gm = Harness.Play();
        Harness.Board("3 3 R4/0");
        Session.Run("tap giftbox");
        Assert.Equal("UnlockGift", Popup);
        Assert.True(MenuController.instance.unlockFree.activeSelf);
        // The first unlock is free, so coins stay at 500.
        Session.Run("press BuyCoinToUnlockGift");
        Assert.True(gm.thereIsGift);
        Assert.Equal(500, gm.totalCoinCount);
        Session.Run("tap giftbox");
        Session.Run("wait 1");
        Session.Run("press ClosePopupHammerGiftTutorial");
        Session.Run("drag gift 3 3");
        // 400 is below the 500 price shown, so the unlock opens NotEnoughCoins and no gift is
        // made.
        gm.totalCoinCount = 400;
        Session.Run("tap giftbox");
        Assert.Equal("500", gm.giftBoxController.unlockPriceText.text);
        Session.Run("press BuyCoinToUnlockGift");
        Assert.Equal("NotEnoughCoins", Popup);
        Assert.False(gm.thereIsGift);
        UnityPurchasing.PayForTests(true);
        // The small pack brings 400 to 5400, which returns to UnlockGift. Unlocking takes 500,
        // leaving 4900, and doubles the price to 1000.
        Session.Run("press BuyCoinSmallPack");
        Session.Run("press ClosePopupSuccess");
        Assert.Equal("UnlockGift", Popup);
        Session.Run("press BuyCoinToUnlockGift");
        Assert.True(gm.thereIsGift);
        Assert.Equal(4900, gm.totalCoinCount);
        Assert.Equal(1000, gm.unlockGiftPrice);
        Assert.Null(Popup);
    }
}
