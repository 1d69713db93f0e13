/*
 * Moves the share button and, when the button is pressed, shares a screenshot together with the
 * score. Start records the starting y as the hidden y and its negation as the shown y. Update
 * eases or snaps to one of them depending on the game state. A press starts a coroutine that
 * captures the screen after rendering, writes a PNG to the temporary cache and hands it to
 * NativeShare with text built from scoreScript.score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class ShareScript : MonoBehaviour {

    private float showY; //运动的控制点y值
    private float hideY;
    //存储RectTransform
    private RectTransform shareBtn;

    public ScoreScript scoreScript;  //避免引用，设置分数

    private float btnSpeed = 2f;      //分享按钮升起速度

    void Start () {
        //初始化控制点和RectTransform
        shareBtn = gameObject.GetComponent<RectTransform>();
        hideY = shareBtn.anchoredPosition.y;
        showY = - hideY;
    }
	
	/// <summary>
    /// 判断游戏状态调整按钮生降
    /// </summary>
	void Update () {
        if (GameController.gameState == GameController.State.GameOver){
            // While the game-over animation plays, the button eases upward. When the state reaches
            // GameOverComplete, it is placed exactly at its shown y.
            shareBtn.anchoredPosition = Vector2.Lerp(shareBtn.anchoredPosition, new Vector2(shareBtn.anchoredPosition.x, showY), btnSpeed * Time.deltaTime);
        }
        if (GameController.gameState == GameController.State.GameOverComplete){
            shareBtn.anchoredPosition = new Vector2(shareBtn.anchoredPosition.x, showY);
        }
        if (GameController.gameState == GameController.State.ReturnMainMenu){
            shareBtn.anchoredPosition = Vector2.Lerp(shareBtn.anchoredPosition, new Vector2(shareBtn.anchoredPosition.x, hideY), btnSpeed * Time.deltaTime);
        }
        if (GameController.gameState == GameController.State.MainMenu){
            shareBtn.anchoredPosition = new Vector2(shareBtn.anchoredPosition.x, hideY);
        }
	}

    /// <summary>
    /// 按钮点击回调
    /// </summary>
    public void ShareBtnPress()
    {
        StartCoroutine(TakeSSAndShare());//开始协程
    }

    /// <summary>
    /// 截取游戏屏幕并分享
    /// </summary>
    /// <returns></returns>
    IEnumerator TakeSSAndShare()
    {
        // ReadPixels needs the frame to have finished rendering, so the capture waits until the
        // end of the frame.
        yield return new WaitForEndOfFrame();//等待帧结束

        Texture2D ss = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);//设置游戏区域的图片源
        ss.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);//从RenderView中读取
        // The read pixels are uploaded before the texture is encoded.
        ss.Apply();//确认文件存储
		string filePath = Path.Combine (Application.temporaryCachePath, "screenshot.png");
		// The same file name is written on every share, so each capture replaces the previous one.
		File.WriteAllBytes (filePath, ss.EncodeToPNG ());//存储图片

        // The texture is destroyed once the PNG bytes are on disk, since the file path is all the
        // share call needs.
        Object.Destroy(ss);

		// The score is read from the linked ScoreScript at the moment the button is pressed.
		new NativeShare ().AddFile (filePath, null)//调用第三方组件分享
			.SetSubject ("Play Sandwich").SetText ("I got " + scoreScript.score + " in Android game Sandwich. " 
			+ "https://play.google.com/store/apps/details?id=com.Tordelor.Sandwich").Share ();
    }
}
