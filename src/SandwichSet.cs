/*
 * Plays one round of stacking: two bread halves slide toward each other along z while a plate
 * slides in from the left. When the player's match flag is raised, the current offset decides a
 * perfect stack, a trimmed stack or a miss; the plate then slides out to the right and the whole
 * object is destroyed. Control comes from the static GameController.gameState and from the public
 * movePiece and matchPiece flags set elsewhere. After a game ends, SpawnEndSample builds a
 * separate stack above the plate that drops into place: the flag, the bread, the fillings and any
 * side items that did not fit in the round. It then sets the state to GameOverComplete.
 */
using UnityEngine;

public class SandwichSet : MonoBehaviour {

	public string sandwichName;                     //没用字段

    //预制
    //所有的面包预制，都有图层Front和碰撞盒，碰撞脚本Collider
    public GameObject upperPiecePrefab;            //上部分面包的预制
    public GameObject lowerPiecePrefab;             //下部分面包的预制
    public GameObject sideItemPrefab;               //侧面装饰的预制，有碰撞盒，但不能响应碰撞事件
    public GameObject drinkPrefab;                  //饮料的预制
    public GameObject[] wichedPrefabs;              //里脊预制，多种
    public GameObject platePrefab;                  //盘子预制
    public GameObject flagPrefab;                   //国旗预制
    public GameObject sliceUpperPrefab;             //最佳命中时的上面包的切片预制
    public GameObject sliceLowerPrefab;             //下同
    public GameObject failedUpperPiecePrefab;       //失败时的上面包的预制
    public GameObject failedLowerPiecePrefab;       //下同

    //工具
    private GameObject pieceUpper;                  //上面包
    private GameObject pieceLower;                  //下面包
    private GameObject plate;                       //盘子
                                                    
    public float flagPosX;                          //旗子的位置
    public float flagPosZ;                          //Z值
    private Vector3 upperStartPos;                  //初始位置，上面包
    private Vector3 lowerStartPos;                  //初始位置，下
    public float scaleCtrlStart;                    //面包伸缩的起始长度
    public float posCtrl;                           //用来控制z值
    public float scaleCtrl;                         //用来控制缩放长度
    /// <summary>
    /// Stays 0 until the first Update that moves the bread. posCtrl then starts at -6, which sets
    /// it to +1.
    /// </summary>
    private int direction;                          //面包移动方向

    public bool movePiece;                          //猜面包移动
    public bool matchPiece;                         //玩家按下后
    public bool plateOut;                           //盘子移到屏幕外
    private Vector3 plateOutPos;                    //屏幕外目标点
    private Vector3 plateInPos;                     //屏幕内目标点
    private bool plateIn;                           //盘子move到屏幕内
    public bool failed;                             //失败
    public bool toScore;                            //达成目标
    public bool perfectMatch;                       //玩家命中后判断词条件是否完成

    private GameObject sandwich;                    //一个存储调整位置后的与面包、饼、饮料的父物体

    public int flagNum;                             //选中的旗预制
    public int plateNum;                            //盘子
    public int sideItemNum;                         //装饰
    public int drinkNum;                            //饮料
    public Color skyColor = new Color(0, 0.6117647f, 1.0f, 1.0f); //天空颜色
    public Color sunColor = new Color(1.0f, 0.9921569f, 0.3372549f, 1.0f);//太阳颜色
    public float normalLightInten = 1.0f;           //太阳强度

    public bool endSpawned;                         //结束阶段中是否将假场景生成
    /// <summary>
    /// Slot order is fixed: 0 flag, 1 upper bread, 2 to 4 fillings, 5 lower bread. The end check
    /// watches slot 0.
    /// </summary>
    private Vector3[] endPoses = new Vector3[6];    //假场景目标点数组
    private Vector3[] preservedSIPoses;             //准备在结束阶段归位的装饰物目标位置数组
    private Quaternion[] preservedSIRots;           //目标旋转
    private Transform[] endPieces = new Transform[6];//假场景物体
    /// <summary>
    /// Starts empty so that the side-item move and snap loops do nothing when AddPreservedSI never
    /// ran.
    /// </summary>
    private Transform[] preservedSI = new Transform[0];//准备在结束归位的装饰
    private Transform preservedSICon;               //存放上一个数组的父物体
    private DrinkScript drinkForEnd;                //单独存放饮料脚本
    //调整参数
    private float perfect = 0.07f;                  //命中误差控制
    private float plateSpeed = 14;                  //盘子移动速度
    private float breadSpeed = 4;                   //面包移动速度
    private float pieceY = 0.35f;                   //初始上下面包的位置偏移y
    private float plateY = -0.7f;                   //盘子高度
    private float posCtrlStart = -6;                //z起始位置

	void Start () {
        // The halves mirror each other: the upper one starts at z = +6, the lower one at z = -6.
        // posCtrl tracks the lower half's z, and the upper half sits at -posCtrl.
        upperStartPos = new Vector3(0, pieceY, -posCtrlStart);//初始化面包偏移位置
        lowerStartPos = new Vector3(0, -pieceY, posCtrlStart);
        posCtrl = posCtrlStart;//初始化
        scaleCtrl = scaleCtrlStart;//初始化
        sandwich = new GameObject("Sandwich");
        sandwich.transform.SetParent(transform);
        //创建面包
        pieceUpper = Instantiate(upperPiecePrefab, upperStartPos, Quaternion.identity, sandwich.transform);
        pieceLower = Instantiate(lowerPiecePrefab, lowerStartPos, Quaternion.identity, sandwich.transform);
        //设置长度
        Vector3 scaleSize = new Vector3(1.0f, 1.0f, scaleCtrl);
        pieceUpper.transform.localScale = scaleSize;
        pieceLower.transform.localScale = scaleSize;
        //盘子
        plate = Instantiate(platePrefab, new Vector3(-6f, plateY, 0), Quaternion.identity, transform);
        plate.GetComponent<PlateScript>().SetPlate(plateNum);
        //装饰，越弱的面包装饰物越少
        if (sideItemPrefab != null)
			AddSideItems (plate.transform, sideItemNum, scaleCtrl);
        //饮料，饮料的桶也有碰撞盒，当碰撞时可单独判定
		if (drinkPrefab != null)
			AddDrink (plate.transform, drinkNum, scaleCtrl);
        //初始化固定参数
        plateOutPos = new Vector3(6, plateY, 0);
        plateInPos = new Vector3(0f, plateY, 0);
        movePiece = true;
        plateIn = true;
	}

    void Update () {
        if (GameController.gameState == GameController.State.Move){
            if(plateOut){
                plate.transform.position = Vector3.MoveTowards(plate.transform.position, plateOutPos, plateSpeed * Time.deltaTime);
                // MoveTowards lands exactly on its target, so exact equality is reached.
                // Destroying this object also removes the plate and the bread parented under it.
                if (plate.transform.position.Equals(plateOutPos)){
                    Destroy(gameObject);
                }
            }
            if(plateIn){
                plate.transform.position = Vector3.MoveTowards(plate.transform.position, plateInPos, plateSpeed * Time.deltaTime);
                if (plate.transform.position.Equals(plateInPos)){
                    // Tapping to match is allowed only once the plate has arrived.
                    plateIn = false;
                    GameController.tapToMatch = true;
                }
                
            }
            if (movePiece){
                // posCtrl bounces between -6 and +6 at 4 units per second, about 3 seconds per
                // sweep. Because the checks use >= and <=, a frame may overshoot a bound slightly
                // before the direction flips.
                if(posCtrl >= -posCtrlStart){
                    direction = -1;
                }
                if (posCtrl <= posCtrlStart){
                    direction = 1;
                }
                posCtrl += direction * Time.deltaTime * breadSpeed;
                

                pieceUpper.transform.position = new Vector3(0, pieceY, -posCtrl);
                pieceLower.transform.position = new Vector3(0, -pieceY, posCtrl);
            }else if(matchPiece){
                 // Perfect case: both halves are snapped to z = 0 at full length, the fillings are
                 // added, the stack moves onto the plate and a flag is put on the upper bread.
                 if (posCtrl > -perfect && posCtrl < perfect){
                    plate.GetComponent<PlateScript>().MakeFlash();
                    pieceUpper.transform.position = new Vector3(0, pieceUpper.transform.position.y, 0);
                    pieceLower.transform.position = new Vector3(0, pieceLower.transform.position.y, 0);
					toScore = true;
                    perfectMatch = true;
                    AddWichedItems(sandwich.transform, scaleCtrl);
                    sandwich.transform.SetParent(plate.transform);
                    AddFlag(pieceUpper.transform, flagNum);
                } else if(posCtrl > scaleCtrlStart || posCtrl < -scaleCtrlStart){
                    SpawnFailedPieces();
                    pieceUpper.SetActive(false);
                    pieceLower.SetActive(false);
                    failed = true;
                }else{
                    plate.GetComponent<PlateScript>().MakeFlash();
                    float change = Mathf.Abs(posCtrl);
                    scaleCtrl = scaleCtrl - change;
                    Vector3 scaleSize = new Vector3(1.0f, 1.0f, scaleCtrl);
                    pieceUpper.transform.localScale = scaleSize;
                    pieceLower.transform.localScale = scaleSize;
                    pieceUpper.transform.position = new Vector3(0, pieceY, 0);
                    pieceLower.transform.position = new Vector3(0, -pieceY, 0);
                    SpawnSlices(change, change + scaleCtrl);
    				toScore = true;
    				AddWichedItems(sandwich.transform, scaleCtrl);
                    sandwich.transform.SetParent(plate.transform);
                }
                // Clearing matchPiece makes the decision run only once. plateOut then carries the
                // plate off in every case, and the set is destroyed when the plate arrives.
                matchPiece = false;
                plateOut = true;
            }
        }
        if (GameController.gameState == GameController.State.GameOver && endSpawned){
            MoveEndSample();
            // Slot 0 has the smallest Lerp factor, so the flag settles last. Once it is within
            // 0.01 of its target height, everything is snapped into place and the state advances.
            if (endPieces[0].position.y - endPoses[0].y < 0.01f){
				FixEndSample ();
				endSpawned = false;
				GameController.gameState = GameController.State.GameOverComplete;
			}
        }
        if (GameController.gameState == GameController.State.ReturnMainMenu){
            // Leaving for the menu sends the plate out the same way, then destroys the set.
            plate.transform.position = Vector3.MoveTowards(plate.transform.position, plateOutPos, plateSpeed * Time.deltaTime);
			if (plate.transform.position.Equals(plateOutPos))
				Destroy (gameObject);
        }
    }
    /// <summary>
    /// 在菜单界面生成假场景，用于最后的旋转动画
    /// </summary>
	public void SpawnEndSample(float endZ){
        //底层父物体
		Transform parent = new GameObject ("End Sample").transform;
        //拆分生成的参考位置
        Vector3 spPos = new Vector3 (0, 12, 0);
        //旗子
		GameObject gb = Instantiate (flagPrefab, new Vector3 (flagPosX, spPos.y, flagPosZ), Quaternion.identity);
		// Passing false keeps the given coordinates as local ones. The parent sits at the origin
		// at this point, so local and world coordinates agree.
		gb.transform.SetParent (parent, false);
		gb.GetComponent<FlagScript> ().SetFlag (flagNum);
		endPieces [0] = gb.transform;
		endPoses [0] = new Vector3 (flagPosX, 1.35f, flagPosZ);
        //上部面包
		endPieces [1] = Instantiate (upperPiecePrefab, spPos, Quaternion.identity, parent).transform;
        //下部面包
		endPieces [5] = Instantiate (lowerPiecePrefab, spPos, Quaternion.identity, parent).transform;
        //将累计的面包缩放设置为与游戏场景背景一样
        Vector3 scaleSize = new Vector3(1.0f, 1.0f, endZ);
        endPieces[1].localScale = scaleSize;
		endPieces [5].localScale = scaleSize;
        //参考位置设置
		endPoses [1] = new Vector3 (spPos.x, pieceY, spPos.z);
		endPoses [5] = new Vector3 (spPos.x, -pieceY, spPos.z);
        //生成里脊，设计中，所有里脊数量一致
		float h = 0.1f;
		// Slots 2, 3 and 4 get heights 0.1, 0 and -0.1, the same layering that AddWichedItems
		// uses.
		for (int i = 2; i < 5; i++) {
			endPoses [i] = new Vector3 (spPos.x, h, spPos.z);
			// Index i maps to filling i-2 while it exists; otherwise to the last prefab.
			int num = i - 2 < wichedPrefabs.Length ? i - 2 : wichedPrefabs.Length - 1;
			endPieces [i] = Instantiate (wichedPrefabs [num], spPos, Quaternion.identity, parent).transform;//wichedPrefabs为预制数组
			endPieces[i].localScale = scaleSize;//里脊缩放为面包缩放
			h -= 0.1f;
		}
        //调节父物体，生成结束
		parent.SetParent (plate.transform);
		if (sideItemPrefab != null)
			AddPreservedSI ();
		endSpawned = true;
    }
    /// <summary>
    /// 假设摇摆结束后调用，不是每帧执行的函数
    /// </summary>
	void FixEndSample(){
        //调准每个物体目标位置
		for (int i = 0; i < endPieces.Length; i++) {
			// Lerp only approaches its target, so this final snap puts every piece exactly on its
			// pose.
			endPieces [i].position = endPoses [i];
		}

		FixPreservedSI ();
		FixDrink ();
    }
    /// <summary>
    /// 假场景中装饰的目标位置调整y坐标
    /// </summary>
	void FixPreservedSI(){
		for (int i = 0; i < preservedSI.Length; i++) {
			preservedSI[i].localPosition = preservedSIPoses[i];
		}
    }
    /// <summary>
    /// 假场景中的饮料目标位置调节
    /// </summary>
    void FixDrink()
    {
        if (drinkForEnd != null)
            drinkForEnd.FixDrink();
    }

    /// <summary>
    /// 假场景中各个物体移动函数，位置根据生成顺序存储在数组中，每一个后生成的时间慢一倍
    /// </summary>
    void MoveEndSample(){
        //MoveToward是直线运动，lerp是曲线运动，数组的foreach没有动态值
		for (int i = 0; i < endPieces.Length; i++) {
			// The factor (i + 1) * 1.7 * deltaTime makes higher slots approach faster: the lower
			// bread in slot 5 moves six times as fast as the flag in slot 0.
			endPieces [i].position = Vector3.Lerp (endPieces [i].position, endPoses [i], (i + 1) * 1.7f * Time.deltaTime);
		}
		MovePreservedSI ();
		if (drinkForEnd != null)
			drinkForEnd.PourBackDrink ();
    }

    /// <summary>
    /// 这些函数是生成假场景的细节，见注释
    /// </summary>
    void AddPreservedSI(){
		// Recreates only the side items that AddSideItems left out. Each starts at height 12 above
		// its saved x and z. Being parented with local coordinates under the live side-item
		// container, each item's saved pose is its local target.
		MatMeshPair mmp = sideItemPrefab.GetComponent<SideItemScript> ().matMeshPairs [sideItemNum];
		preservedSI = new Transform[preservedSIPoses.Length];
		for (int i = 0; i < preservedSIPoses.Length; i++) {
			GameObject gb = new GameObject ("side item preserved");
			gb.transform.position = new Vector3 (preservedSIPoses [i].x, 12, preservedSIPoses[i].z);
			gb.transform.rotation = preservedSIRots [i];
			gb.AddComponent<MeshFilter> ().mesh = mmp.mesh;
			gb.AddComponent<MeshRenderer> ().material = mmp.material;
            gb.transform.SetParent(preservedSICon, false);
            preservedSI[i] = gb.transform;
		}
    }
    void MovePreservedSI(){
		for (int i = 0; i < preservedSI.Length; i++) {
			// Here the order is reversed: the first item moves fastest, and the last moves at 1.7
			// times deltaTime.
			preservedSI [i].localPosition = Vector3.Lerp (preservedSI [i].localPosition, preservedSIPoses [i], (preservedSI.Length - i) * 1.7f * Time.deltaTime);
		}
    }


    /// <summary>
    /// 生成失败时的面包
    /// </summary>
    void SpawnFailedPieces(){
        // The failed pieces take the current length and offsets. They are not parented, so they
        // stay after this set is destroyed.
        Vector3 scaleSize = new Vector3(1.0f, 1.0f, scaleCtrl);

		Vector3 upperPos = new Vector3 (0, pieceY, - posCtrl);
		Vector3 lowerPos = new Vector3 (0, -pieceY, posCtrl);
		GameObject gb = Instantiate (failedUpperPiecePrefab, upperPos, Quaternion.identity);
		gb.transform.localScale = scaleSize;
		GameObject gb2 = Instantiate (failedLowerPiecePrefab, lowerPos, Quaternion.identity);
		gb2.transform.localScale = scaleSize;
    }
    /// <summary>
    /// 生成成功时的切片
    /// </summary>
	void SpawnSlices(float scaleZ, float upperPosZ){
		Vector3 scaleSize = new Vector3 (1.0f, 1.0f, scaleZ);
		// upperPosZ arrives as the untrimmed length. Example: posCtrl 0.5 with old length 3 puts
		// the upper slice at z = -3 and the lower slice at z = +3, the ends where each half
		// overhung.
		if (posCtrl > 0)
			upperPosZ = -upperPosZ;
		Vector3 upperPos = new Vector3 (0, pieceY, upperPosZ);
		Vector3 lowerPos = new Vector3 (0, -pieceY, -upperPosZ);
		GameObject gb = Instantiate (sliceUpperPrefab, upperPos, Quaternion.identity);
		gb.transform.localScale = scaleSize;
		GameObject gb2 = Instantiate (sliceLowerPrefab, lowerPos, Quaternion.identity);
		gb2.transform.localScale = scaleSize;
    }

    /// <summary>
    /// 给父物体添加一个国旗
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="num"></param>
    public void AddFlag(Transform parent, int num){
        // With local coordinates under the upper bread, the flag sits 1 unit above it.
        Vector3 pos = new Vector3(flagPosX, 1f, flagPosZ);
        GameObject gb = Instantiate(flagPrefab, pos, Quaternion.identity);
        gb.transform.SetParent(parent, false);
        gb.GetComponent<FlagScript>().SetFlag(num);
    }
    /// <summary>
    /// 添加一个盘子
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    public Transform AddPlate(Transform parent, int num)
    {
        //创建预制
        Vector3 pos = new Vector3(0, plateY, 0);
        GameObject gb = Instantiate(platePrefab, pos, Quaternion.identity);
        gb.transform.SetParent(parent, false);
        gb.GetComponent<PlateScript>().SetPlate(num);
        return gb.transform;
    }

    /// <summary>
    /// 添加里脊
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="wScale"></param>
	public void AddWichedItems(Transform parent, float wScale = 1f){
        // Three layers at local heights 0.1, 0 and -0.1. Layer i uses prefab i up to the last
        // prefab, and later layers reuse the last one. With two prefabs, the layers use 0, 1 and
        // 1.
        float offsetY = 0.1f;
        for (int i = 0; i < 3; i++)//三层
        {
            GameObject sand;
            int len = wichedPrefabs.Length - 1;
            if (i < len)
                sand = wichedPrefabs[i];//按照顺序选择
            else
                sand = wichedPrefabs[len];//超范围选择，应该没有意义
            Vector3 pos = new Vector3(0, offsetY, 0);//决定高度
            GameObject gb = Instantiate(sand, pos, Quaternion.identity);
            gb.transform.localScale = new Vector3(1.0f, 1.0f, wScale);//将Z值调整为面包长度
            gb.transform.SetParent(parent, false);
            if(i == 1){
                // The middle layer's light range is scaled by 2 * wScale. A length of 0.5 leaves
                // it unchanged, and a length of 1 doubles it.
                Light li = gb.GetComponentInChildren<Light>();//选择性调整强度
                if(li != null)
                    li.range = 2 * wScale * li.range;
            }
            offsetY -= 0.1f;
        }
    }

    /// <summary>
    /// 添加装饰
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="num"></param>
    /// <param name="scale"></param>
    public void AddSideItems(Transform parent, int num, float scale = 1)
    {
        int len = 3;
        // Only scales up to 1 matter. spawnCount = ceil(3 * scale): scale 0.5 gives 2 items per
        // row and leaves 1 per row, 2 in total, for the end stack.
        if (scale > 1)//面包放不下全部装饰，取消过多的装饰
            scale = 1;
        int spawnCount = Mathf.CeilToInt(len * scale);//可生成的装饰数
        int preservedCount = len - spawnCount;//需要假场景生成的装饰数，先设置好数组
        preservedSIPoses = new Vector3[preservedCount * 2];
        preservedSIRots = new Quaternion[preservedCount * 2];

        GameObject gb = Instantiate(sideItemPrefab, new Vector3(-1.8f, 0.225f, 0), Quaternion.identity);
        preservedSICon = gb.transform;
        float rotStep = 2f;
        float xOffset = 0.15f;
        float yOffset = 0f;
        float zOffset = 0.45f;
        float ry = -rotStep;
        // The same jitter per column is reused by the lower row, so the two rows line up in z.
        float[] randomCtrl = new float[3];//随机倾斜角度
        MatMeshPair mmp = sideItemPrefab.GetComponent<SideItemScript>().matMeshPairs[num];

        // One counter serves both rows. Leftover poses from the top row are stored first, then
        // those from the bottom row.
        int j = 0;

        for (int i = 0; i < len; i++)//顶层的装饰控制组
        {
            // The integer overload excludes the maximum, so the flip is 0, 90 or 180 degrees. The
            // lower row below picks 1 or 2, giving 90 or 180 degrees.
            float rotX = 90 * Random.Range(0, 3);//随机变化装饰正反面
            float x = i * xOffset;
            randomCtrl[i] = Random.Range(-0.2f, 0.2f);
            Vector3 pos = new Vector3(x, yOffset, zOffset + randomCtrl[i]);
            Quaternion rot = Quaternion.Euler(new Vector3(0, ry, randomCtrl[i] * 5 + rotX));
            if (i < spawnCount)//保证能生成的装饰会生成
            {
                GameObject sp1 = new GameObject("side item 1");
                sp1.transform.position = pos;
                sp1.transform.rotation = rot;
                sp1.AddComponent<MeshFilter>().mesh = mmp.mesh;
                sp1.AddComponent<MeshRenderer>().material = mmp.material;
                sp1.transform.SetParent(gb.transform, false);
            }else{
                preservedSIPoses[j] = pos;
                preservedSIRots[j] = rot;
                j++;
            }
            ry += rotStep;
        }
        yOffset = 0.12f;
        zOffset = -0.45f;
        ry = rotStep * 2;
        float rx = -10;
        for (int i = 0; i < len; i++)//下层装饰组一般情况相同
        {
            float rotX = 90 * Random.Range(1, 3);
            float x = i * xOffset;
            Vector3 pos = new Vector3(x, yOffset, zOffset + randomCtrl[i]);
            Quaternion rot = Quaternion.Euler(new Vector3(rx + randomCtrl[i] * 10, ry + randomCtrl[i], randomCtrl[i] * 20 + rotX));
            if (i < spawnCount)
            {
                GameObject sp2 = new GameObject("side item 2");
                sp2.transform.position = pos;
                sp2.transform.rotation = rot;
                sp2.AddComponent<MeshFilter>().mesh = mmp.mesh;
                sp2.AddComponent<MeshRenderer>().material = mmp.material;
                sp2.transform.SetParent(gb.transform, false);
            }else{
                preservedSIPoses[j] = pos;
                preservedSIRots[j] = rot;
                j++;
            }
            ry -= rotStep * 2;
        }
        // With local coordinates, the container ends up at (-1.8, 0.225, 0) relative to the plate.
        // AddPreservedSI later places the leftover items under it.
        gb.transform.SetParent(parent, false);
    }

    public void AddDrink(Transform parent, int num, float scale = 1){
		Vector3 pos = new Vector3 (1.8f, 1.15f, 0);
		GameObject gb = Instantiate (drinkPrefab, pos, Quaternion.identity);
		gb.transform.SetParent (parent, false);
		DrinkScript ds = gb.GetComponent<DrinkScript> ();
		// Kept so that the end stack can pour the drink back and snap it into place.
		drinkForEnd = ds;
		ds.SetDrink (num);
		ds.SetVolume(scale);
    }


    public void PlayFlagPS()
    {
        // Plays the particle system on the first FlagScript found among this set's children.
        // GetComponentInChildren skips inactive objects by default.
        GetComponentInChildren<FlagScript>().flagPS.Play();
    }
}
