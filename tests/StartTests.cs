/*
 * Checks game start-up and the tutorial through a test harness. Each test calls Harness.Start,
 * optionally with a screen size, then reads the GameManager and GameController singletons.
 * Session.Run sends text commands such as "press", "drag" and "show" and returns their output as a
 * string.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsHomeMeasuresTheScreenAndLaysOutTheHud()
    {
        Harness.Start();
        GameManager gm = GameManager.instance;
        Assert.True(gm.home.activeSelf);
        // The world is 10 units tall, so 5.625 wide is 10 × 9/16, a 9:16 portrait screen.
        Assert.Equal(5.625f, GameController.instance.worldSize.x, 3);
        Assert.Equal(10f, GameController.instance.worldSize.y, 3);
        Assert.Equal("phone", GameController.instance.deviceType);
        Assert.Equal(500, gm.totalCoinCount);
        Assert.Equal("500", gm.coinCountText.text);
        Assert.Equal("0", gm.scoreText.text);
        Assert.Equal("250", gm.trashPriceText.text);
        // Half the world height is 5, so a band centred half its own height below 5 touches the
        // top edge.
        Assert.Equal(5 - gm.topBandImage.bounds.size.y / 2, gm.topBand.transform.position.y, 3);
        Vector3 pause = gm.pauseButton.transform.position;
        Assert.True(pause.x < -2f && pause.y > 3.5f && pause.y < 5f);
        Assert.True(gm.scoreContainer.transform.position.y > 3.5f);
        Assert.Equal(-5 + gm.bottomLeftCornerImage.bounds.size.y / 2, gm.bottomLeftCorner.transform.position.y, 3);
        Assert.StartsWith("scene: MainScene", Session.Run("show"));
    }

    [Fact]
    public void TabletUsesAspectBelowOnePointFive()
    {
        // 1536/2048 = 0.75, so the width is 10 × 0.75 = 7.5 and the aspect is 2048/1536 ≈ 1.33,
        // below 1.5.
        Harness.Start("--screen", "1536x2048");
        Assert.Equal(7.5f, GameController.instance.worldSize.x, 3);
        Assert.Equal("tablet", GameController.instance.deviceType);
        Assert.True(GameController.instance.deviceAspectRatio < 1.5);
    }

    [Fact]
    public void TutorialGuidesAMatchThenAChainThenFreesAndSavesTheBoard()
    {
        Harness.Start();
        Session.Run("press PlayClassic");
        Session.Run("drag next 2 1");
        GameManager gm = GameManager.instance;
        Assert.Equal(18, gm.score);
        // The first drag clears all of row 1 and leaves four rings in row 4.
        for (int x = 0; x < 5; x++) Assert.True(gm.ringsOnBoard2D[x, 1] == null);
        for (int x = 1; x < 5; x++) Assert.True(gm.ringsOnBoard2D[x, 4] != null);
        string show = Session.Run("show");
        Assert.Contains("score: 18", show);
        // The "show" output prints each empty cell of row 1 as a dot.
        Assert.Contains("\n1 .    .    .    .    .\n", show);
        Assert.False(gm.grids2D[0, 0].collider.enabled);
        Session.Run("drag next 0 4");
        // Row 4 matches; an orange inner circle joins two orange rings for round 2; then the bonus.
        Assert.Equal(18 + 3 + 15 + 30 + 25, gm.score);
        Assert.True(GameController.instance.tutorialCompleted);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialCompleted"));
        Assert.True(File.Exists(Path.Combine(Harness.Data, "game.sav")));
        // After the tutorial, each empty cell's collider is on and each occupied cell's is off.
        for (int x = 0; x < 5; x++)
            for (int y = 0; y < 5; y++) Assert.Equal(gm.ringsOnBoard2D[x, y] == null, gm.grids2D[x, y].collider.enabled);
        Assert.True(gm.trashController.GetComponent<CircleCollider2D>().enabled);
    }
}
