/*
 * A material and mesh that scripts swap in together by index.
 */
using UnityEngine;

[System.Serializable]
public class MatMeshPair {

    public Material material;       //材质
    public Mesh mesh;               //网格
}
