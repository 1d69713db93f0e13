/*
 * xUnit tests that drive a fresh GameScene through Run commands and direct Engine.Step calls, then
 * check GameController's static state, scene objects and the score text. StartGame taps in the
 * menu and waits 1.6 s, past the 1.5 s Prepare; TapAt steps frame by frame until the plate is in
 * place and the piece is near a chosen offset before tapping.
 */
using System;
using System.IO;
using System.Linq;
using SkiaSharp;
using UnityEngine;
using Xunit;

// 场景是静态的，测试逐个运行，每个都从空场景开始
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {

    /// <summary>
    /// xUnit builds a new GameTests for each test, so each test starts from its own freshly cleared
    /// scene.
    /// </summary>
    private GameScene scene = new GameScene();      //与启动程序相同的场景

    /// <summary>
    /// 最新生成的三明治组
    /// </summary>
    static SandwichSet Current(){
        // Objects keeps creation order, so the last active set is the newest; the inactive
        // templates are skipped.
        return Engine.Objects.Select(o => o.GetComponent<SandwichSet>()).Last(s => s != null && s.gameObject.activeInHierarchy);
    }

    int Score(){
        return int.Parse(scene.scoreScript.GetComponent<UnityEngine.UI.Text>().text);
    }

    void StartGame(){
        scene.Run("tap");
        // 96 frames, just past Prepare's 1.5 s.
        scene.Run("wait 1.6");
    }

    /// <summary>
    /// 等盘子到位、面包离中心约offset时点击
    /// </summary>
    void TapAt(float offset){
        SandwichSet set = Current();
        // Tolerance 0.034 on posCtrl; after 1000 frames, about 16.7 s, it taps anyway.
        for (int i = 0; i < 1000 && !(GameController.tapToMatch && Math.Abs(set.posCtrl - offset) < 0.034f); i++)
            Engine.Step(GameScene.frame);
        scene.Run("tap");
        scene.Run("wait 0.05");
    }

    [Fact]
    public void TapInMenuPreparesForOneAndAHalfSecondsThenMoves(){
        // Six frames let Start run and the menu plate appear.
        scene.Run("wait 0.1");
        Assert.Equal(GameController.State.MainMenu, GameController.gameState);
        scene.Run("tap");
        // 1.4 s stays short of Prepare's 1.5 s; the next 0.2 s passes it.
        scene.Run("wait 1.4");
        Assert.Equal(GameController.State.Prepare, GameController.gameState);
        scene.Run("wait 0.2");
        Assert.Equal(GameController.State.Move, GameController.gameState);
        Assert.True(Current().movePiece);
    }

    [Fact]
    public void OffCentreTapScoresShortensBreadAndSpawnsSlices(){
        StartGame();
        SandwichSet set = Current();
        TapAt(1);
        Assert.Equal(1, Score());
        // Bread shrinks from 3 by the distance from centre, to four decimals.
        Assert.Equal(3 - Math.Abs(set.posCtrl), set.scaleCtrl, 4);
        Assert.Contains(Engine.Objects, o => o.name == "Upper Slice(Clone)");
        Assert.Contains(Engine.Objects, o => o.name == "Lower Slice(Clone)");
        Assert.Equal(set.scaleCtrl, Current().scaleCtrlStart);
        scene.Run("wait 0.5");
        // A destroyed object compares equal to null in this engine.
        Assert.True(set == null);
    }

    [Fact]
    public void PerfectTapScoresFlashesPlateAndPlaysFlag(){
        StartGame();
        SandwichSet set = Current();
        TapAt(0);
        Assert.Equal(1, Score());
        Assert.True(set.perfectMatch);
        Assert.Equal(3f, set.scaleCtrl);
        Assert.True(set.GetComponentInChildren<PlateScript>().toFlash);
        Assert.True(set.GetComponentInChildren<FlagScript>().flagPS.isPlaying);
        // GetComponentInChildren skips inactive objects, so an inactive flag also gives null.
        Assert.Null(Current().GetComponentInChildren<FlagScript>());
    }

    [Fact]
    public void TapBeforePlateArrivesChangesNothing(){
        StartGame();
        SandwichSet set = Current();
        // Right after Prepare tapToMatch is still false, so this tap is dropped.
        scene.Run("tap");
        scene.Run("wait 0.1");
        Assert.True(set.movePiece);
        Assert.False(set.matchPiece || set.toScore || set.failed);
        Assert.Equal(0, Score());
    }

    [Fact]
    public void MissEndsGameShowsPanelsAndTapReturnsToMenu(){
        StartGame();
        TapAt(1);
        TapAt(4.5f);
        Assert.Equal(GameController.State.GameOver, GameController.gameState);
        scene.Run("wait 6");
        Assert.Equal(GameController.State.GameOverComplete, GameController.gameState);
        // Both panels have moved from their hidden positions, x -300 and y -200.
        Assert.Equal(300, scene.scoreScript.bestRect.anchoredPosition.x);
        Assert.Equal(200, scene.shareScript.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(1, Score());
        scene.Run("tap");
        Assert.Equal(GameController.State.ReturnMainMenu, GameController.gameState);
        scene.Run("wait 1");
        Assert.Equal(GameController.State.MainMenu, GameController.gameState);
        Assert.Equal(0, Score());
    }

    [Fact]
    public void SwitchedPlateWrapsAndIsUsedByTheNextGame(){
        scene.Run("wait 0.1");
        // Six switches over four plate looks wrap to 2, six mod four.
        for (int i = 0; i < 6; i++)
            scene.Run("plate");
        PlateScript menuPlate = Engine.Objects.Select(o => o.GetComponent<PlateScript>()).Last(p => p != null && p.gameObject.activeInHierarchy);
        // The renderer's material getter hands this plate its own copy, so the colour read here is
        // this plate's alone.
        Color origin = menuPlate.GetComponent<MeshRenderer>().material.color;
        menuPlate.MakeFlash();
        scene.Run("wait 0.05");
        Assert.NotEqual(origin, menuPlate.GetComponent<MeshRenderer>().material.color);
        StartGame();
        PlateScript plate = Current().GetComponentInChildren<PlateScript>();
        Assert.Equal(2, plate.plateNum);
        Assert.Equal("Plate 2", plate.GetComponent<MeshFilter>().mesh.name);
    }

    [Fact]
    public void ShortBreadGetsLessDrinkAndTheEndingFillsItExactly(){
        StartGame();
        TapAt(2.5f);
        SandwichSet set = Current();
        DrinkScript drink = set.GetComponentInChildren<DrinkScript>();
        // Offset 2.5 leaves about 3 - 2.5 = 0.5, under 1, so the drink level equals the length
        // uncapped.
        Assert.True(set.scaleCtrlStart < 1);
        Assert.Equal(set.scaleCtrlStart, drink.liquid.localScale.y);
        TapAt(4);
        scene.Run("wait 6");
        Assert.Equal(GameController.State.GameOverComplete, GameController.gameState);
        // Easing alone never reaches 1, so exactly 1 shows the ending filled it.
        Assert.Equal(1f, drink.liquid.localScale.y);
    }

    [Fact]
    public void EndingCompletesWithoutSideItemsOrDrink(){
        foreach (SandwichSet prefab in scene.controller.sandwichSetPrefabs){
            prefab.sideItemPrefab = null;
            prefab.drinkPrefab = null;
        }
        StartGame();
        TapAt(2.5f);
        TapAt(4);
        scene.Run("wait 6");
        Assert.Equal(GameController.State.GameOverComplete, GameController.gameState);
    }

    [Fact]
    public void ShareWritesScreenshotAndScore(){
        StartGame();
        TapAt(1);
        TapAt(4.5f);
        scene.Run("wait 6");
        string path = Path.Combine(Application.temporaryCachePath, "screenshot.png");
        // Deleted first, so the decode below can only read a file this share wrote.
        File.Delete(path);
        StringWriter output = new StringWriter();
        TextWriter stdout = Console.Out;
        // NativeShare writes to standard output, which is captured here.
        Console.SetOut(output);
        try {
            scene.Run("share");
        } finally {
            Console.SetOut(stdout);
        }
        Assert.Contains("I got 1 ", output.ToString());
        Assert.Contains("share file: " + path, output.ToString());
        using (SKBitmap shot = SKBitmap.Decode(path)){
            Assert.Equal(Screen.width, shot.Width);
            Assert.Equal(Screen.height, shot.Height);
            Color sky = Current().skyColor;
            // The centre pixel matches the sky colour rounded as ReadPixels rounds it.
            Assert.Equal(new SKColor((byte)(sky.r * 255 + 0.5f), (byte)(sky.g * 255 + 0.5f), (byte)(sky.b * 255 + 0.5f)), shot.GetPixel(Screen.width / 2, Screen.height / 2));
        }
    }
}
