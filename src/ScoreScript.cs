/*
 * Moves the score label and the best-score panel according to the game state, and keeps the
 * label's text matched to score. Start records each element's starting position as its hidden
 * position and takes the mirror value as its shown position. Update then eases toward, or jumps
 * to, one of these positions depending on the state. Increase and Zero are the only places that
 * change score, and both refresh the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreScript : MonoBehaviour {

    public int score;
    private RectTransform scoreRect;
    private float scoreHideY;
    private float scoreShowY;
    private Text scoreTxt;
    public RectTransform bestRect;
    private float bestShowX;
    private float scoreSpeed = 4.0f;

    void Start () {
		// The panel is hidden at its starting x. For example, a start at x = 300 means it is shown
		// at x = -300.
		bestShowX = -bestRect.anchoredPosition.x;
        scoreRect = GetComponent<RectTransform>();
        scoreHideY = scoreRect.anchoredPosition.y;
        // The label is hidden at its starting y and shown at the negated y.
        scoreShowY = -scoreHideY;
        scoreTxt = scoreRect.GetComponent<Text>();
    }

    /// <summary>
    /// 游戏状态的切换决定分数显示
    /// </summary>
    void Update () {
        if (GameController.gameState == GameController.State.GameOver){
            bestRect.anchoredPosition = Vector2.Lerp(bestRect.anchoredPosition, new Vector2(bestShowX, bestRect.anchoredPosition.y), scoreSpeed * Time.deltaTime);
            // Lerp only approaches the target, so within 1 unit the panel is snapped onto it.
            if (Vector2.Distance(bestRect.anchoredPosition, new Vector2(bestShowX, bestRect.anchoredPosition.y)) < 1.0f)
                bestRect.anchoredPosition = new Vector2(bestShowX, bestRect.anchoredPosition.y);
        }
        if (GameController.gameState == GameController.State.ReturnMainMenu){
            bestRect.anchoredPosition = Vector2.Lerp(bestRect.anchoredPosition, new Vector2(-bestShowX, bestRect.anchoredPosition.y), scoreSpeed * Time.deltaTime);
            scoreRect.anchoredPosition = Vector2.Lerp(scoreRect.anchoredPosition, new Vector2(scoreRect.anchoredPosition.x, scoreHideY), scoreSpeed * Time.deltaTime);
        }
        // While in the main menu, both elements are placed at their hidden positions and the score
        // is reset on every frame.
        if (GameController.gameState == GameController.State.MainMenu){
            bestRect.anchoredPosition = new Vector2(-bestShowX, bestRect.anchoredPosition.y);
            scoreRect.anchoredPosition = new Vector2(scoreRect.anchoredPosition.x, scoreHideY);
			Zero ();
        }
        if (GameController.gameState == GameController.State.Prepare){
			scoreRect.anchoredPosition = Vector2.Lerp(scoreRect.anchoredPosition, new Vector2(scoreRect.anchoredPosition.x, scoreShowY), scoreSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// 外界调用增加分数函数
    /// </summary>
    /// <param name="amount"></param>
    public void Increase(int amount = 1)
    {
        // Any amount is added as given, including negative values, and the text is refreshed right
        // away.
        score += amount;
        UpdateTxt();
    }
    /// <summary>
    /// 外界调用重设函数
    /// </summary>
    public void Zero(){
		score = 0;
        UpdateTxt();
    }
    /// <summary>
    /// 将分数刷新到脚本所在的Text中，改变后RectTransform会变化
    /// </summary>
    void UpdateTxt(){
        // Changing the text can resize the label's RectTransform.
        scoreTxt.text = score.ToString();//注意此函数
    }
}
