/*
 * Drives a plate's look and a one-shot color flash. SetPlate installs the mesh and material pair
 * at an index and caches the rendered material and its color as the base color. MakeFlash arms a
 * flash that Update plays out frame by frame: the color moves toward flashColor at speed 10, then
 * back to the base at speed 1, and the flash stops once the base is reached. Start must run before
 * Update, because Update tints the material cached there.
 */
using UnityEngine;

public class PlateScript : MonoBehaviour {

	public MatMeshPair[] matMeshPairs;      //各种饼的集合
	public Color flashColor;                //闪烁时变成此种颜色（盘子）
	private Color originColor;              //盘子原颜色
	private Material plateMat;              //此盘子的

	public int plateNum;                        //当前的盘子号
	public bool toFlash;                        //是否闪烁
	private Color tarCol;                       //插值目标颜色
	private float speed;                        //插值速度

	void Start () {
        plateMat = GetComponent<MeshRenderer>().material;//存储MeshRenderer，提取其中的Material
        originColor = plateMat.color;       //存储此Material中的Color值作为原色
        ResetColor();                       //重置闪烁颜色
	}

    /// <summary>
    /// 持续后去当前颜色值，插值向目标颜色变换
    /// </summary>
	void Update () {
		if(toFlash){
            // Once the flash color is reached exactly, the target flips to the base color at a
            // tenth of the speed, so for the same color distance the fade back takes ten times as
            // long as the rise.
            if (Vector4.Distance(plateMat.color, flashColor) <= 0){//若距离为零，重设目标颜色为原色，提高速度
                tarCol = originColor;
                speed = 1;
            }//插值
            plateMat.color = Vector4.MoveTowards(plateMat.color, tarCol, speed * Time.deltaTime);
            // The move above runs first, so on a flash's first frame the color has already left
            // the base, and this check does not end the flash at once unless flashColor equals the
            // base color.
            if (Vector4.Distance(plateMat.color, originColor) <= 0){//若距离为零，重设原色，开关闪烁
                plateMat.color = originColor;
                toFlash = false;
            }
		}
    }

    /// <summary>
    /// 传入编号设置玩家所用的盘子
    /// </summary>
    /// <param name="num"></param>
    public void SetPlate(int num){
        plateNum = num;
		MatMeshPair mmp = matMeshPairs[num];
        GetComponent<MeshFilter>().mesh = mmp.mesh;//存储的MeshFilter赋予相应情况的mesh
        GetComponent<MeshRenderer>().material = mmp.material;//存储的MeshRenderer赋予相应情况的material
        // Read back from the renderer so that Update tints the material that is now being drawn,
        // not the one from the previous plate.
        plateMat = GetComponent<MeshRenderer>().material;//换盘后重新取出正在渲染的Material
        originColor = plateMat.color;       //原色也随之更新
    }

    /// <summary>
    /// 在可选的预制中进行切换
    /// </summary>
    public void SwitchMesh(){
        // Wraps around the array. With 4 pairs, plateNum 3 is greater than 2 and becomes 0, while
        // 0, 1 and 2 each step up by one.
        if(plateNum > matMeshPairs.Length - 2)
            plateNum = 0;
        else
            plateNum++;
        
        SetPlate(plateNum);
    }

    /// <summary>
    /// 重设颜色，启用闪烁
    /// </summary>
    public void MakeFlash(){
		ResetColor ();
        toFlash = true;
    }

    /// <summary>
    /// 开始前的颜色设置
    /// </summary>
    void ResetColor(){
        tarCol = flashColor;
        speed = 10;
    }
}
