using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;

using JCore.Priority_Queue;

using UnityEngine;

/// <summary>
/// Description: Công cụ tìm đường đi. 
/// Created date: 22/05/2014
/// Note: 
///     - Implementing by Singleton pattern.
///     - Thuật toán dùng Best First Search.
///     - Input: data hasn't been exported.
/// Special note:
///     - Một node sẽ luôn có trung tâm ở (0, 0, 0) trong local. 
/// </summary>

public class PathFindSystem : MonoBehaviour 
{
	// ========================================
	// Enum
	
    /// <summary>
    /// Trạng thái của pathfind 
    /// </summary>
    private enum PathFindSystemState : byte
    {
        /// <summary>
        /// Nhận dữ liệu đầu vào
        /// </summary>
        ReceiveRequest = 0,

        /// <summary>
        /// Đang tìm đường đi - Cập nhật kết quả đường đi trên node.
        /// </summary>
        PathFinding
    }
	// ========================================
	// const - static variable
	
    #region Singleton
    private static GameObject s_SingletonGameObject;

    private static object s_SingletonLock = new object();

    private static PathFindSystem s_Instance = null;

    /// <summary>
    /// Properties 
    /// </summary>
    public static PathFindSystem Instance
    {
        get
        {
            // Logs an error and returns null until GetInstance has created the instance.
            lock (s_SingletonLock)
            {
                if (s_Instance == null)
                {
                    Debug.LogError("[PathFindSystem] Instance is null. You must call GetInstance() with parameter before.");
                }

                return s_Instance;
            }
        }
    }

    /// <summary>
    /// Properties of instance
    /// </summary>
    public static PathFindSystem GetInstance(string pathOfNodeGraph)
    {
        lock (s_SingletonLock)
        {
            // The path is used only on the first call. Later calls return the existing instance
            // and ignore pathOfNodeGraph.
            if (s_Instance == null)
            {
                s_SingletonGameObject = new GameObject();
                s_SingletonGameObject.name = "JPathFindSystem";
                s_Instance = s_SingletonGameObject.AddComponent<PathFindSystem>();

                s_Instance.Init(pathOfNodeGraph);
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Method for destroy 
    /// </summary>
    public static void DestroyInstance()
    {
        // Only drops the static reference. The JPathFindSystem GameObject and its component are
        // left in the scene.
        s_Instance = null;
    }
    #endregion

	// ========================================
	// member variable

    /// <summary>
    /// Grid 
    /// </summary>
    private JNode[,] m_Grid;

    /// <summary>
    /// Tập hợp các node đang dò tìm, chỉ sử dụng trong UpdateDynamicObstacle. Tiện lợi cho việc cập nhật chướng ngại động.
    /// </summary>
    private Queue<JNode> m_lsNodeChecking;
    //--
    private int m_nNodeSize;
    /// <summary>
    /// Chiều rộng của lưới
    /// </summary>
    private int m_nGridWidth;
    /// <summary>
    /// Chiều cao của lưới
    /// </summary>
    private int m_nGridHeight;
    /// <summary>
    /// Chiều rộng - điểm cực tiểu trên Ox 
    /// </summary>
    private float m_nMinWidth;
    /// <summary>
    /// Chiều rộng - điểm cực đại trên Ox 
    /// </summary>
    private float m_nMaxWidth;
    /// <summary>
    /// Chiều cao - điểm cực tiểu trên Oz 
    /// </summary>
    private float m_nMinHeight;
    /// <summary>
    /// Chiều cao - điểm cực đại trên Oz 
    /// </summary>
    private float m_nMaxHeight;

    //--
    /// <summary>
    /// Dùng để bảo lưu điểm bắt đầu mỗi khi request đường đi 
    /// </summary>
    private JNode m_StartNode;
    /// <summary>
    /// Dùng để bảo lưu điểm kết thúc mỗi khi request đường đi 
    /// </summary>
    private JNode m_TargetNode;
    /// <summary>
    /// Dùng để bảo lưu node tạm thời; mỗi khi vòng lặp kết thúc, sẽ return value bảo lưu này. 
    /// </summary>
    private JNode m_NodeTMP;
    //--
    /// <summary>
    /// Tập hợp các node đang chờ được tìm kiếm
    /// </summary>
    private HeapPriorityQueue<JNode> m_NodesChecking;
    /// <summary>
    /// Tập hợp kết quả đường đi 
    /// </summary>
    private Stack<JNode> m_NodesResult;
    /// <summary>
    /// Tập hợp các request đường đi đang chờ tiến hành 
    /// </summary>
    private List<PathRequest> m_PathRequests;
    /// <summary>
    /// Chứa các request pool - thiết lập cố định, số lượng object trong pool này luôn cố định 
    /// </summary>
    private CPool<PathRequest> m_PathRequestPool;
    //--
    private PathRequest m_PathRequestTMP;
    //--
    private int m_nLimitCheckPerFrame = 0;
    private int m_nCountingCheck = 0;

    /// <summary>
    /// Nơi lưu trữ các node đã được viếng thăm 
    /// </summary>
    public List<JNode> m_lsVisited = new List<JNode>();
    // --
    private Thread m_Thread;
    // --
    private PathFindSystemState m_State;
    // --
    private int m_ThreadDeltaTime = 0;

	// ========================================
	// properties
	
	public JNode[,] Grid
	{ 
		get { return m_Grid; } 
		set { m_Grid = value; }
	}
	
	public int NumberOfNodes
	{ 
		get { return m_nGridWidth * m_nGridHeight; } 
	}

    public HeapPriorityQueue<JNode> NodesChecking
    {
        get { return m_NodesChecking; }
    }

	// ========================================
	// virtual function

    private void Init(string pathOfNodeGraph)
    {
        // Must run first: NumberOfNodes below comes from the grid dimensions read here, and it
        // sizes the heap.
        LoadData(CDataManager.PATHFINDCONFIGDIR + pathOfNodeGraph);

        m_NodesChecking = new HeapPriorityQueue<JNode>(NumberOfNodes);
        m_NodesResult = new Stack<JNode>();
        //--
        m_PathRequests = new List<PathRequest>();
        m_PathRequestPool = new CPool<PathRequest>();
        //--
        m_nLimitCheckPerFrame = 99999;
        m_nCountingCheck = 0;
        //--
        const int nDefaultGridWidth = 999;
        // The pool is filled once with 999 requests. That is the most requests that can be waiting
        // or in progress at the same time; beyond it, FindWay throws.
        for (int i = 0; i < nDefaultGridWidth; i++)
            m_PathRequestPool.Add(new PathRequest());
    }

    /// <summary>
    /// Cập nhật path
    /// </summary>
    void FixedUpdate()
    {
        // Advances at most one request per physics step.
        if (m_Grid == null)
            return;

        FindWay();
    }

	// ========================================
	// public function

    /// <summary>
    /// Thêm request mới cho dò đường 
    /// </summary>
    /// <param name="start">Vị trí bắt đầu</param>
    /// <param name="target">Vị trí đích</param>
    /// <param name="m_ListWayPoint">Container chứa kết quả path</param>
    public void FindWay(Vector3 start, Vector3 target, List<Vector3> m_ListWayPoint, ushort id, bool isIntermediately = false)
    {
        m_State = PathFindSystemState.ReceiveRequest;

        if (m_PathRequests == null)
            throw new Exception("[PathFindSystem] FindWay. PathRequests is null.");

        // A request with the same id that is already queued only gets new start and target
        // positions. Its PathResult list and its place in the queue stay as they were.
        for (int i = 0; i < m_PathRequests.Count; i++)
        {
            m_PathRequestTMP = m_PathRequests[i];
            if (m_PathRequestTMP.ID == id)
            {
                m_PathRequestTMP.StartPosition = start;
                m_PathRequestTMP.TargetPosition = target;
                return;   // Request này đã được xử lí đến đâu rồi thì thôi.
            }
        }

        m_PathRequestTMP = m_PathRequestPool.Get();
        if (m_PathRequestTMP == null)
            throw new Exception("[PathFindSystem] FindWay. PathRequestPool isn't enough object.");

        // Cập nhật dữ liệu request sẽ được tìm kiếm.
        m_PathRequestTMP.ID = id;
        m_PathRequestTMP.StartPosition = start;
        m_PathRequestTMP.TargetPosition = target;
        m_PathRequestTMP.PathResult = m_ListWayPoint;
        //--
        m_State = PathFindSystemState.PathFinding;

        // Add 
        if (!isIntermediately)
            m_PathRequests.Add(m_PathRequestTMP);
        else
        {
            // Puts the request at the front and runs a step at once. If a search is already in
            // progress, that step continues the current search and does not start this one.
            m_PathRequests.Insert(0, m_PathRequestTMP);
            FindWay();
        }
    }

    /// <summary>
    /// Bắt đầu bước tìm kiếm đường đi - Mỗi lần khởi tạo 1 vài node tìm tiếp, và trả kết quả (thành công , không thành công) 
    /// về.
    /// </summary>
    private bool FindWay()
    {
        if (m_NodesChecking == null)
            m_NodesChecking = new HeapPriorityQueue<JNode>(NumberOfNodes);
        //--
        if (m_NodesChecking.Count <= 0)
        {
            if (m_PathRequests == null)
                throw new Exception("[PathFindSystem] FindWay. PathRequests is null.");

            if (m_PathRequests.Count <= 0)
                return true;

            // Lấy request đầu tiên trong danh sách request và add vào checkList
            m_PathRequestTMP = m_PathRequests[0];
            m_PathRequests.RemoveAt(0);

            // Kiểm tra start node và target node
            m_StartNode = GetClosestNode(m_PathRequestTMP.StartPosition);
            m_TargetNode = GetClosestNode(m_PathRequestTMP.TargetPosition);
            if (m_TargetNode == null || m_StartNode == null)
            {
                m_PathRequestPool.Return(m_PathRequestTMP);
                throw new Exception("[PathFindingSystem] FindWay. Can't get node to find path result.");
            }
            // Start and target resolve to the same node, so the path is just that node's position.
            if (m_StartNode.ID == m_TargetNode.ID)
            {
                m_PathRequestTMP.PathResult.Clear();
                m_PathRequestTMP.PathResult.Add(m_TargetNode.Position);
                m_PathRequestPool.Return(m_PathRequestTMP);
                return true;
            }
            // A direct line is accepted only at equal height and only if every node along it has a
            // Rank above JNode.MAX_RANK.
            if (m_StartNode.Position.y == m_TargetNode.Position.y && CheckDirection(m_StartNode.Position, m_TargetNode.Position, JNode.MAX_RANK))
            {
                m_PathRequestTMP.PathResult.Clear();
                m_PathRequestTMP.PathResult.Add(m_TargetNode.Position);
                m_PathRequestPool.Return(m_PathRequestTMP);
                return true;
            }
            // Kiểm tra lưới dùng để dò đường
            ResetGrid();
            // Thêm vào checking list
            m_NodesChecking.Enqueue(m_StartNode, (double)0);
            m_StartNode.SetDistance(0);
        }

        m_lsVisited.Clear();
        m_nCountingCheck = 0;
        // With the limit at 99999, a search normally finishes within one step. Otherwise it
        // resumes on the next FixedUpdate.
        while (m_NodesChecking.Count > 0 && m_nCountingCheck < m_nLimitCheckPerFrame)
        {
            m_nCountingCheck++;
            //--
            m_NodeTMP = m_NodesChecking.Dequeue();
            m_lsVisited.Add(m_NodeTMP);
            // The search stops at the target node or as soon as SetDistanceNeighbor reports
            // success. The route is then rebuilt from the target.
            if (m_NodeTMP.ID == m_TargetNode.ID || m_NodeTMP.SetDistanceNeighbor(m_TargetNode, m_nGridWidth, m_nGridHeight))
            {
                m_NodesChecking.Clear();
                m_PathRequestPool.Return(m_PathRequestTMP);
                m_NodeTMP = null;
                return GetResult(m_PathRequestTMP.PathResult);
            }
        }

        m_NodeTMP = null;
        // Nếu trong tập hợp đang checking node vẫn còn các node thì return true tiếp tục tìm kiếm.
        if (m_NodesChecking.Count > 0)
            return true;
        // The open set ran dry without reaching the target. The request goes back to the pool
        // before the exception.
        m_PathRequestPool.Return(m_PathRequestTMP);
        throw new Exception("[PathFindingSystem] FindWay. Can't get path result.");
    }

    /// <summary>
    /// Get list point find path 
    /// </summary>
    private bool GetResult(List<Vector3> m_ListWayPoint)
    {
        if (m_NodesResult == null)
            m_NodesResult = new Stack<JNode>();
        else
            m_NodesResult.Clear();
        m_ListWayPoint.Clear();
        //--
        m_NodeTMP = m_TargetNode;

        // Walks back from the target through NextNode until it reaches the start. Inserting at
        // index 0 orders the list from start to target. The start node's own position is never
        // added.
        while (m_StartNode.ID != m_NodeTMP.ID)
        {
            m_NodesResult.Push(m_NodeTMP);
            m_ListWayPoint.Insert(0, m_NodeTMP.Position);

            m_NodeTMP = m_NodeTMP.NextNode(m_nGridWidth, m_nGridHeight);
            if (m_NodeTMP == null)
                throw new Exception("[PathFindingSystem] GetResult. Can't get path result.");
        }
        m_NodeTMP = null;
        return true;
    }

    /// <summary>
    /// Method to get the closest node of current position 
    /// </summary>
    public JNode GetClosestNode(Vector3 position, bool isEnableNode = true, int priority = -1)
    {
        if (m_Grid == null)
            throw new Exception("[PathFindingSystem] GetNearestNode. Grid for pathfind is null.");

        if (m_Grid.GetLength(0) == 0)
            return null;

        if (m_Grid.GetLength(1) == 0)
            return null;

        // The first grid index follows z and the second follows x, matching how LoadData sets
        // Position. Example: minWidth -100, node size 2, x = -95.2 gives (4.8 / 2) = 2.4, which
        // rounds to index 2.
        int nZIndex = Mathf.RoundToInt((position.z - m_nMinHeight) / m_nNodeSize);
        int nXIndex = Mathf.RoundToInt((position.x - m_nMinWidth) / m_nNodeSize);
        // Positions outside the grid snap to the nearest edge node instead of failing.
        nZIndex = Mathf.Clamp(nZIndex, 0, m_nGridWidth - 1);
        nXIndex = Mathf.Clamp(nXIndex, 0, m_nGridHeight - 1);

        // When isEnableNode is false, the raw node is returned even if its Rank is 0.
        if (!isEnableNode)
            return m_Grid[nZIndex, nXIndex];

        if (priority == -1)
            return GetClosestNodeEnable(m_Grid[nZIndex, nXIndex]);
        else
            return GetClosestNodeEnableWithPriority(m_Grid[nZIndex, nXIndex], priority);
    }

    /// <summary>
    /// Phân hoạch enable node.
    /// </summary>
    private JNode GetClosestNodeEnableWithPriority(JNode root, int priority)
    {
        // Checks eight lines out from root, one step further each time: +Z, -Z, +X, -X, then the
        // four diagonals. It returns the first node with Rank of at least priority. Cells that are
        // not on these lines are never checked.
        if (root.Rank >= priority)
            return root;

        for (int i = 1; i < JNode.MAX_VALUE; i++)
        {
            //--
            int nXIndex = Mathf.Clamp(root.X, 0, m_nGridWidth - 1);
            int nZIndex = Mathf.Clamp(root.Z + i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank >= priority)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z - i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank >= priority)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X + i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank >= priority)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X - i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank >= priority)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X + i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z + i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank >= priority)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X - i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z + i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank >= priority)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X + i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z - i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank >= priority)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X - i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z - i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank >= priority)
                return m_Grid[nXIndex, nZIndex];
        }
        throw new Exception("[PathFindSystem] GetNearestNodeEnable. Why is there not enable node near me?");
    }

    /// <summary>
    /// Method to get enable node.
    /// </summary>
    private JNode GetClosestNodeEnable(JNode root)
    {
        // Same search pattern as the priority version, but it accepts any node whose Rank is not
        // 0.
        if (root.Rank != 0)
            return root;

        for (int i = 1; i < JNode.MAX_VALUE; i++)
        {
            //--
            int nXIndex = Mathf.Clamp(root.X, 0, m_nGridWidth - 1);
            int nZIndex = Mathf.Clamp(root.Z + i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank != 0)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z - i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank != 0)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X + i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank != 0)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X - i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank != 0)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X + i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z + i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank != 0)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X - i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z + i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank != 0)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X + i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z - i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank != 0)
                return m_Grid[nXIndex, nZIndex];

            //--
            nXIndex = Mathf.Clamp(root.X - i, 0, m_nGridWidth - 1);
            nZIndex = Mathf.Clamp(root.Z - i, 0, m_nGridHeight - 1);
            if (m_Grid[nXIndex, nZIndex].Rank != 0)
                return m_Grid[nXIndex, nZIndex];
        }
        throw new Exception("[PathFindSystem] GetNearestNodeEnable. Why is there not enable node near me?");
    }

    /// <summary>
    /// Hàm kiểm tra có nên đi đến target luôn không 
    /// </summary>
    /// <param name="start">Vị trí start</param>
    /// <param name="target">Vị trí target</param>
    /// <param name="distanceToWall">Số node đủ an toàn để view trả về giá trị true</param>
    private bool CheckDirection(Vector3 start, Vector3 target, int distanceToWall = 0)
    {
        Vector3 pos = GetClosestNode(start).Position;
        //--
        Vector3 direction = GetClosestNode(target).Position - pos;
        // Samples one point per node length along the line. Example: 10 units with node size 2
        // gives 5 steps of 2 units, the last one landing on the target node.
        int numX = Mathf.RoundToInt(direction.magnitude / m_nNodeSize);
        direction /= (float)numX;
        //--
        for (int i = 0; i < numX; i++)
        {
            pos += direction;
            // The raw node is used so that blocked nodes are seen rather than replaced by a nearby
            // enabled one.
            if (GetClosestNode(pos, false).Rank <= distanceToWall)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Call before a round of UpdateDynamicObstacle calls. It resets every node's RankDynamic to
    /// MAX_VALUE and clears its Mask.
    /// </summary>
    public void BeginUpdateDynamicObstacle()
    {
        for (int x = 0; x < m_Grid.GetLength(0); x++)
        {
            for (int y = 0; y < m_Grid.GetLength(1); y++)
            {
                m_Grid[x, y].RankDynamic = JNode.MAX_VALUE;
                m_Grid[x, y].Mask.Clear();
            }
        }
    }

    /// <summary>
    /// Hàm thêm node vào list 
    /// </summary>
    /// <param name="pos">Vị trí sẽ kiểm tra</param>
    /// <param name="size">Kích thước sẽ kiểm tra</param>
    /// <param name="priority">Độ ưu tiên của collider đó</param>
    public void UpdateDynamicObstacle(Vector3 pos, float size, int priority = 1, object objInfo = null)
    {
        if (m_lsNodeChecking == null)
            m_lsNodeChecking = new Queue<JNode>();
        else
            m_lsNodeChecking.Clear();
        //--
        m_NodeTMP = GetClosestNode(pos);
        //--
        int numNode = (int)(size / m_nNodeSize);
        //--
        int minX = m_NodeTMP.X - numNode;
        if (minX < 0)
            minX = 0;
        //--
        int minZ = m_NodeTMP.Z - numNode;
        if (minZ < 0)
            minZ = 0;
        //--
        int maxX = m_NodeTMP.X + numNode;
        if (maxX >= m_nGridWidth)
            maxX = m_nGridWidth - 1;
        //--
        int maxZ = m_NodeTMP.Z + numNode;
        if (maxZ >= m_nGridHeight)
            maxZ = m_nGridHeight - 1;
        //--
        for (int x = minX; x <= maxX; x++)
        {
            for (int z = minZ; z <= maxZ; z++)
            {
                // Keeps the lowest priority written by any obstacle since
                // BeginUpdateDynamicObstacle.
                if (m_Grid[x, z].RankDynamic > priority)
                    m_Grid[x, z].RankDynamic = priority;
                if (objInfo != null)
                    m_Grid[x, z].Mask.Add(objInfo);
                m_lsNodeChecking.Enqueue(m_Grid[x, z]);
            }
        }
        m_NodeTMP = null;
        if (m_lsNodeChecking == null)
            Debug.Log("Checking node collection is null.");
    }

    /// <summary>
    /// Method to predict the target point.
    /// </summary>
    public JNode PredictedTargetPoint(Vector3 start, Vector3 target)
    {
        // Walks from start toward target one node length at a time. It returns the nearest enabled
        // node to the first point that lands on a Rank 0 node. If there is none, it returns the
        // node closest to the target.
        Vector3 pos = GetClosestNode(start).Position;
        //--
        Vector3 direction = GetClosestNode(target).Position - pos;
        int numX = Mathf.RoundToInt(direction.magnitude / m_nNodeSize);
        direction /= (float)numX;
        //--
        for (int i = 0; i < numX; i++)
        {
            pos += direction;
            if (GetClosestNode(pos, false).Rank == 0)
                return GetClosestNode(pos);
        }
        return GetClosestNode(target);
    }

    /// <summary>
    /// Only nodes that appear in m_lsVisited are reset. Any other node keeps whatever Cost it
    /// already has.
    /// </summary>
    private void ResetGrid()
    {
        int count = m_lsVisited.Count;
        for (int i = 0; i < m_lsVisited.Count; i++)
            m_lsVisited[i].Cost = JNode.MAX_VALUE;
    }

    /// <summary>
    /// Hàm load dữ liệu node
    /// </summary>
    /// <param name="path">Đường dẫn đến file dữ liệu</param>
    public void LoadData(string path)
    {
        // Bắt exceptions khi có lỗi mở file
        StreamReader fileStream;
        try
        {
            fileStream = CGameUtility.LoadResourceAsStream(path);
        }
        catch (Exception ex)
        {
            throw new Exception("[ImportFromJson] Exception when open data file: " + ex);
        }

        // Bắt exceptions kết quả không parse được do sai cú pháp
        int logI = 0;
        try
        {
            // Đọc số node
            int autoGenID = 0;
            // The file layout is as follows. The header is node size, min and max width, min and
            // max height, then grid width and height. After it, each node has a static rank
            // followed by a y value, with x as the outer loop.
            m_nNodeSize = NextInt(fileStream);
            m_nMinWidth = NextFloat(fileStream);
            m_nMaxWidth = NextFloat(fileStream);
            m_nMinHeight = NextFloat(fileStream);
            m_nMaxHeight = NextFloat(fileStream);
            m_nGridWidth = NextInt(fileStream);
            m_nGridHeight = NextInt(fileStream);
            m_Grid = new JNode[m_nGridWidth, m_nGridHeight];
            //--
            for (int x = 0; x < m_nGridWidth; x++)
            {
                for (int y = 0; y < m_nGridHeight; y++)
                {
                    m_Grid[x, y] = new JNode(this);
                    // IDs follow read order, so a node's ID is x * m_nGridHeight + y.
                    m_Grid[x, y].ID = autoGenID++;
                    m_Grid[x, y].RankStatic = NextInt(fileStream);
                    // The first index x moves along world z and the second index y moves along
                    // world x, with every step one node size.
                    m_Grid[x, y].Position = new Vector3(m_nMinWidth + y * m_nNodeSize, NextFloat(fileStream), m_nMinHeight + x * m_nNodeSize);
                    m_Grid[x, y].X = x;
                    m_Grid[x, y].Z = y;
                    m_Grid[x, y].Cost = JNode.MAX_VALUE;
                    // Counts the nodes fully read, so a parse error reports how far the file got.
                    logI++;
                }
            }
        }
        catch (Exception ex)
        {
            throw new Exception("[ImportFromJson] Exception when parsing data: " + ex + ". Current key: " + logI);
        }
        fileStream.Close();
    }

    /// <summary>
    /// Hàm lấy dữ liệu về dưới dạng kiểu int
    /// </summary>
    /// <param name="file">File đọc dữ liệu</param>
    private int NextInt(StreamReader file)
    {
        // Skips every character up to the first digit and stops at the first character after the
        // number, consuming it. Example: "  42," returns 42. A minus sign is skipped, so negative
        // values come back positive.
        int result = int.MaxValue;
        int c = 0;
        // This is a local variable that shadows the field m_State, so the system state is not
        // changed.
        byte m_State = 0;
        bool bReadingEnd = false;
        while (!bReadingEnd)
        {
            // Đọc 1 ký tự từ tập tin data.
            c = file.Read();
            //--
            switch (m_State)
            {
                // Cho đến khi xuất hiện số thì kết thúc bước này
                case 0:
                    if (c >= '0' && c <= '9')
                    {
                        result = c - '0';
                        //--
                        m_State = 1;
                    }
                    break;
                // Kiểm tra kết thúc ký tự số
                case 1:
                    if (c >= '0' && c <= '9')
                        result = result * 10 + c - '0';
                    else
                        bReadingEnd = true;
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Hàm lấy dữ liệu về dưới dạng kiểu float 
    /// </summary>
    /// <param name="file">File đọc dữ liệu</param>
    private float NextFloat(StreamReader file)
    {
        int result = int.MaxValue;
        float floatResult = 0;
        float fFractionDivisor = 1.0f;
        int c = 0;
        byte m_State = 0;
        int sign = 1;
        bool bReadingEnd = false;
        while (!bReadingEnd)
        {
            // Đọc 1 ký tự từ tập tin data.
            c = file.Read();
            //--
            switch (m_State)
            {
                // Cho đến khi xuất hiện phần tử của số thì kết thúc bước này.
                case 0:
                    // A leading '-' sets the sign and starts the integer part at 0, so "-.5"
                    // parses as -0.5.
                    if (c == '-')
                    {
                        sign = -1;
                        result = 0;
                        m_State = 1;
                    }
                    else if (c >= '0' && c <= '9')
                    {
                        result = c - '0';
                        m_State = 1;
                    }
                    break;
                // Kiểm tra kết thúc số hoặc kiểm tra có số sau dấu chấm.
                case 1:
                    if (c >= '0' && c <= '9')
                        result = result * 10 + c - '0';
                    else if (c == '.')
                    {
                        floatResult = 0;
                        m_State = 2;
                    }
                    else
                        bReadingEnd = true;
                    break;
                // Kiểm tra kết thúc số sau dấu chấm.
                case 2:
                    if (c >= '0' && c <= '9')
                    {
                        floatResult = floatResult * 10.0f + (float)(c - '0');
                        fFractionDivisor *= 10.0f;
                    }
                    else
                    {
                        // Example: "-3.25 " gives an integer part of 3 and a fraction of 25 / 100,
                        // so the result is (3 + 0.25) * -1 = -3.25.
                        floatResult /= fFractionDivisor;
                        bReadingEnd = true;
                    }
                    break;
            }
        }
        return ((float)result + floatResult) * sign;
    }
}

/// <summary>
/// Description: Mỗi request request đường đi mới, sẽ bảo lưu trữ các thông số. Khi tiến hành pathfind, sẽ load tất cả 
/// dữ liệu này, xác định mục tiêu.
/// Create date: 19/08/2014
/// </summary>
public class PathRequest
{
	// ========================================
	// member variable

    /// <summary>
    /// Lưu node id hiện tại 
    /// </summary>
    private ushort m_nID = new ushort();

    /// <summary>
    /// Lưu vị trí bắt đầu 
    /// </summary>
    private Vector3 m_StartPosition = new Vector3();

    /// <summary>
    /// Lưu vị trí mục tiêu 
    /// </summary>
    private Vector3 m_TargetPosition = new Vector3();

    /// <summary>
    /// Chứa kết quả đường đi 
    /// </summary>
    private List<Vector3> m_PathResult;
	
	// ========================================
	// properties
	
    public ushort ID
    {
        get { return m_nID; }
        set { m_nID = value; }
    }

    public Vector3 StartPosition
    {
        get { return m_StartPosition; }
        set { m_StartPosition = value; }
    }

    public Vector3 TargetPosition
    {
        get { return m_TargetPosition; }
        set { m_TargetPosition = value; }
    }

    /// <summary>
    /// Holds the caller's list by reference, and the path is written straight into it.
    /// </summary>
    public List<Vector3> PathResult
    {
        get { return m_PathResult; }
        set { m_PathResult = value; }
    }
}
