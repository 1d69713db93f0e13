/*
 * Holds the flag's looks and particle effect; SetFlag swaps mesh and material to the pair at an
 * index, throwing if it is out of range.
 */
using UnityEngine;

public class FlagScript : MonoBehaviour {

    public MatMeshPair[] matMeshPairs;      //各种旗子的集合
    public ParticleSystem flagPS;           //旗子的粒子效果

    /// <summary>
    /// 传入编号设置旗子
    /// </summary>
    /// <param name="num"></param>
    public void SetFlag(int num){
        MatMeshPair mmp = matMeshPairs[num];
        GetComponent<MeshFilter>().mesh = mmp.mesh;
        GetComponent<MeshRenderer>().material = mmp.material;
    }
}
