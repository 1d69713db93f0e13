/*
 * Drink of a sandwich set: picks its look by index and uses the liquid child's y scale as fill
 * level, capped at full.
 */
using UnityEngine;

public class DrinkScript : MonoBehaviour {

    public MatMeshPair[] matMeshPairs;      //各种饮料的集合
    public Transform liquid;                //杯中的饮料，y缩放为饮料量
    private float pourSpeed = 1.7f;         //结束阶段饮料回满的插值速度

    /// <summary>
    /// 传入编号设置饮料
    /// </summary>
    /// <param name="num"></param>
    public void SetDrink(int num){
        MatMeshPair mmp = matMeshPairs[num];
        GetComponent<MeshFilter>().mesh = mmp.mesh;
        GetComponent<MeshRenderer>().material = mmp.material;
    }

    /// <summary>
    /// 按面包长度设置饮料量，最多满杯
    /// </summary>
    /// <param name="scale"></param>
    public void SetVolume(float scale){
        // Only the top is capped: 0.5 stays 0.5, 3 becomes 1.
        if (scale > 1)
            scale = 1;
        liquid.localScale = new Vector3(liquid.localScale.x, scale, liquid.localScale.z);
    }

    /// <summary>
    /// 假场景中饮料插值回满，每帧调用
    /// </summary>
    public void PourBackDrink(){
        Vector3 full = new Vector3(liquid.localScale.x, 1, liquid.localScale.z);
        // At 1/60 s each call closes 1.7/60, about 2.8%, of the gap, so it nears 1 but never
        // reaches it; FixDrink sets it exactly.
        liquid.localScale = Vector3.Lerp(liquid.localScale, full, pourSpeed * Time.deltaTime);
    }

    /// <summary>
    /// 饮料正好满杯
    /// </summary>
    public void FixDrink(){
        SetVolume(1);
    }
}
