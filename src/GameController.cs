/*
 * Runs the game as a state machine on static gameState, stepped once per frame by Update: a menu
 * tap starts a 1.5 s Prepare, then Move spawns sandwich sets one after another, each taking the
 * bread length the last one left. A set reporting toScore raises the score and is followed by a
 * new one; one reporting failed ends the game. GameOver is never left here, and ReturnMainMenu
 * waits until the current set is gone.
 */
using UnityEngine;

public class GameController : MonoBehaviour {

    public enum State { MainMenu, Prepare, Move, GameOver, GameOverComplete, ReturnMainMenu }
    public static State gameState;                  //游戏状态
    public static bool tapToMatch;                  //盘子到位后才能点击

    public SandwichSet[] sandwichSetPrefabs;        //三明治组预制，每种一个
    public ScoreScript scoreScript;                 //分数
    public Light sunLight;                          //太阳
    public int plateNum;                            //玩家的盘子

    private Transform menuPlate;                    //主菜单展示的盘子
    private SandwichSet currentSet;                 //当前的三明治组
    private float prepareTime;                      //准备阶段计时
    private float prepareDuration = 1.5f;           //准备阶段时长

	void Start () {
        gameState = State.MainMenu;
        tapToMatch = false;
	}

    /// <summary>
    /// 按游戏状态处理点击和切换
    /// </summary>
	void Update () {
        bool tap = Input.GetMouseButtonDown(0);
        if (gameState == State.MainMenu){
            // Created lazily from set 0's template, on the first menu frame and again after each
            // return to the menu.
            if (menuPlate == null)
                menuPlate = sandwichSetPrefabs[0].AddPlate(transform, plateNum);
            if (tap){
                // Read back because switching acts on the menu plate itself.
                plateNum = menuPlate.GetComponent<PlateScript>().plateNum;
                Destroy(menuPlate.gameObject);
                prepareTime = 0;
                gameState = State.Prepare;
            }
        }else if (gameState == State.Prepare){
            prepareTime += Time.deltaTime;
            if (prepareTime >= prepareDuration){
                SpawnSet();
                gameState = State.Move;
            }
        }else if (gameState == State.Move){
            // tapToMatch is cleared so one tap stops the piece only once.
            if (tap && tapToMatch){
                tapToMatch = false;
                currentSet.movePiece = false;
                currentSet.matchPiece = true;
            }
            if (currentSet.toScore){
                scoreScript.Increase();
                if (currentSet.perfectMatch)
                    currentSet.PlayFlagPS();
                SpawnSet();
            }else if (currentSet.failed){
                gameState = State.GameOver;
                currentSet.SpawnEndSample(currentSet.scaleCtrl);
            }
        }else if (gameState == State.GameOverComplete){
            if (tap)
                gameState = State.ReturnMainMenu;
        }else if (gameState == State.ReturnMainMenu){
            // A destroyed set compares equal to null, so this waits for it to be destroyed.
            if (currentSet == null)
                gameState = State.MainMenu;
        }
	}

    /// <summary>
    /// 切换盘子按钮回调
    /// </summary>
    public void SwitchPlate(){
        if (menuPlate != null)
            menuPlate.GetComponent<PlateScript>().SwitchMesh();
    }

    /// <summary>
    /// 随机生成下一个三明治组，面包长度接着上一个
    /// </summary>
    void SpawnSet(){
        SandwichSet prefab = sandwichSetPrefabs[Random.Range(0, sandwichSetPrefabs.Length)];
        SandwichSet set = Instantiate(prefab, transform.position, Quaternion.identity, transform);
        set.plateNum = plateNum;
        // For a game's first set currentSet is null and the template's 3 is kept; after a tap 1
        // off centre the next starts at 2.
        if (currentSet != null)
            set.scaleCtrlStart = currentSet.scaleCtrl;
        Camera.main.backgroundColor = set.skyColor;
        sunLight.color = set.sunColor;
        sunLight.intensity = set.normalLightInten;
        currentSet = set;
    }
}
