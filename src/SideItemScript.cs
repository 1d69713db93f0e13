/*
 * Holds the side item's selectable looks as material and mesh pairs.
 */
using UnityEngine;

public class SideItemScript : MonoBehaviour {

    public MatMeshPair[] matMeshPairs;      //各种装饰的集合
}
