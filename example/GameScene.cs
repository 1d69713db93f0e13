// 宿主的一部分：引擎会从场景文件加载这些物体和预制，场景文件不写，这里用代码搭出同样的场景。网格和材质是空白占位（美术资源缺失）。
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene in the constructor, then plays it one command at a time through Run; creating
/// one empties the engine first.
/// </summary>
public class GameScene {

    /// <summary>
    /// wait turns seconds into frames with this step length.
    /// </summary>
    public const float frame = 1 / 60f;     //一帧的时长
    public GameController controller;       //游戏控制器
    public ScoreScript scoreScript;         //分数
    public ShareScript shareScript;         //分享按钮
    private Text scoreTxt;                  //分数文字

    public GameScene () {
        Engine.Clear();
        new GameObject("Main Camera").AddComponent<Camera>();
        Light sun = new GameObject("Sun").AddComponent<Light>();
        GameObject score = UI("Score", new Vector2(0, 150));
        scoreTxt = score.AddComponent<Text>();
        scoreScript = score.AddComponent<ScoreScript>();
        scoreScript.bestRect = UI("Best", new Vector2(-300, 0)).GetComponent<RectTransform>();
        shareScript = UI("Share Button", new Vector2(0, -200)).AddComponent<ShareScript>();
        shareScript.scoreScript = scoreScript;

        // Inactive root: templates under it never Start or Update and are skipped by
        // GetComponentInChildren and the look command, while their clones, placed under the active
        // controller, do run.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        GameObject plate = Prefab("Plate", prefabs);
        PlateScript ps = plate.AddComponent<PlateScript>();
        ps.matMeshPairs = Looks("Plate", 4);
        ps.flashColor = new Color(1, 0.9f, 0.3f, 1);
        GameObject sideItem = new GameObject("Side Item");
        sideItem.transform.SetParent(prefabs, false);
        sideItem.AddComponent<SideItemScript>().matMeshPairs = Looks("Side Item", 2);
        GameObject drink = Prefab("Drink", prefabs);
        DrinkScript ds = drink.AddComponent<DrinkScript>();
        ds.matMeshPairs = Looks("Drink", 2);
        // Instantiate clones this child with the drink and points the copied DrinkScript.liquid at
        // the clone's own Liquid.
        ds.liquid = Prefab("Liquid", drink.transform).transform;
        GameObject flag = Prefab("Flag", prefabs);
        FlagScript fs = flag.AddComponent<FlagScript>();
        fs.matMeshPairs = Looks("Flag", 2);
        GameObject flagPS = new GameObject("Flag PS");
        flagPS.transform.SetParent(flag.transform, false);
        fs.flagPS = flagPS.AddComponent<ParticleSystem>();
        // Both sets share this array; Instantiate copies it, but its entries stay these templates.
        GameObject[] wiched = { Prefab("Filling 0", prefabs), Prefab("Filling 1", prefabs), Prefab("Filling 2", prefabs) };
        GameObject fillingLight = new GameObject("Filling Light");
        fillingLight.transform.SetParent(wiched[1].transform, false);
        fillingLight.AddComponent<Light>().range = 1;

        // Indexes 0 to 5 feed the bread fields below in this order.
        GameObject[] bread = { Prefab("Upper Bread", prefabs), Prefab("Lower Bread", prefabs), Prefab("Upper Slice", prefabs),
            Prefab("Lower Slice", prefabs), Prefab("Failed Upper Bread", prefabs), Prefab("Failed Lower Bread", prefabs) };

        controller = new GameObject("Game Controller").AddComponent<GameController>();
        controller.sandwichSetPrefabs = new SandwichSet[2];
        for (int i = 0; i < 2; i++){
            GameObject gb = new GameObject("Sandwich Set " + i);
            gb.transform.SetParent(prefabs, false);
            SandwichSet set = gb.AddComponent<SandwichSet>();
            set.upperPiecePrefab = bread[0];
            set.lowerPiecePrefab = bread[1];
            set.sliceUpperPrefab = bread[2];
            set.sliceLowerPrefab = bread[3];
            set.failedUpperPiecePrefab = bread[4];
            set.failedLowerPiecePrefab = bread[5];
            set.wichedPrefabs = wiched;
            set.platePrefab = plate;
            set.sideItemPrefab = sideItem;
            set.drinkPrefab = drink;
            set.flagPrefab = flag;
            // Bread length of a game's first set; the tests expect 3 minus the offset after an
            // off-centre tap.
            set.scaleCtrlStart = 3;
            // Set 0: x 0.2, set 1: x -0.2.
            set.flagPosX = 0.2f - 0.4f * i;
            set.flagPosZ = 0.5f;
            // Looks gives two of each, so only indexes 0 and 1 are valid here.
            set.flagNum = i;
            set.sideItemNum = i;
            set.drinkNum = i;
            if (i == 1)
                set.skyColor = new Color(1, 0.5f, 0.3f, 1);
            controller.sandwichSetPrefabs[i] = set;
        }
        controller.scoreScript = scoreScript;
        controller.sunLight = sun;
    }

    /// <summary>
    /// 执行一行命令，之后写出状态和分数
    /// </summary>
    public void Run(string line){
        // Empty entries are dropped: extra spaces are harmless and a blank line returns without a
        // state line.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        if (words[0] == "tap"){
            // The tap is seen by the next Step only, which clears it at its end.
            Input.Tap();
            Engine.Step(frame);
        }else if (words[0] == "wait"){
            // wait 1.6 gives 96 frames, wait 0.05 gives 3; a missing or non-numeric argument
            // throws.
            int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / frame);
            for (int i = 0; i < frames; i++)
                Engine.Step(frame);
        }else if (words[0] == "share"){
            shareScript.ShareBtnPress();
            Engine.Step(frame);
        }else if (words[0] == "plate"){
            // Steps no frame; outside the main menu the menu plate is destroyed or absent, so
            // nothing changes.
            controller.SwitchPlate();
        }else if (words[0] == "look"){
            // Hidden prefab templates are not listed.
            foreach (GameObject gb in Engine.Objects)
                if (gb.activeInHierarchy)
                    Console.WriteLine(gb.name + " " + gb.transform.position + " " + gb.transform.localScale);
        }else{
            Console.WriteLine("commands: tap, wait SECONDS, share, plate, look");
        }
        // Printed after every non-blank command, known or not.
        Console.WriteLine("state " + GameController.gameState + " score " + scoreTxt.text);
    }

    /// <summary>
    /// 界面物体，从隐藏位置开始
    /// </summary>
    static GameObject UI(string name, Vector2 hidden){
        GameObject gb = new GameObject(name);
        // The RectTransform replaces the default Transform, so transform gives it too.
        gb.AddComponent<RectTransform>().anchoredPosition = hidden;
        return gb;
    }

    /// <summary>
    /// 带空白网格和材质的预制
    /// </summary>
    static GameObject Prefab(string name, Transform parent){
        GameObject gb = new GameObject(name);
        // Parenting with worldPositionStays false keeps the local position at zero.
        gb.transform.SetParent(parent, false);
        gb.AddComponent<MeshFilter>().mesh = new Mesh { name = name };
        gb.AddComponent<MeshRenderer>().material = new Material { name = name };
        return gb;
    }

    /// <summary>
    /// 空白的外观
    /// </summary>
    static MatMeshPair[] Looks(string name, int count){
        MatMeshPair[] looks = new MatMeshPair[count];
        for (int i = 0; i < count; i++)
            looks[i] = new MatMeshPair { material = new Material { name = name + " " + i }, mesh = new Mesh { name = name + " " + i } };
        return looks;
    }
}
