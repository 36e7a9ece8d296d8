/*
 * Finds and draws a route across boxes, each with a NeighborManager listing adjacent boxes and a
 * first child holding its dots. CreatePlayerPos resets state and picks the start box and dot
 * nearest the player; TargetPlayer or TargetVectorPos then pick the end box and dot nearest a
 * point. FindPath chooses a box route, BuildPath turns it into ordered dots in _dotKeys, and
 * BuildCurrentPath clones those dots and feeds the LineRenderer. Only AllClear empties the lists,
 * so CreatePlayerPos must run before each new target.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PathManager : MonoBehaviour
{
    /// <summary>
    /// Clones made by BuildCurrentPath in reverse _dotKeys order, so index 0 is the target dot's
    /// clone.
    /// </summary>
    [HideInInspector] public List<Transform> _dotCurrentKeys = new List<Transform>();
    /// <summary>
    /// Box route chosen by FindPath; it is the same list object as its entry in _allPath.
    /// </summary>
    public List<Transform> CurBox = new List<Transform>();

    public List<GameObject> ContainerBox;
    public LineRenderer Line;
    public Transform BoxStart;
    public Transform Player;
    public GameObject Target;
    /// <summary>
    /// Boxes used by earlier walks, which MinDistanceRang skips; BoxStart is added on every walk
    /// and the end box never is.
    /// </summary>
    List<Transform> closeDot = new List<Transform>();
    List<List<Transform>> _allPath = new List<List<Transform>>();
    /// <summary>
    /// Route dots in order, from the start dot pushed by CreatePlayerPos to the target dot pushed
    /// after FindPath.
    /// </summary>
    List<GameObject> _dotKeys = new List<GameObject>();
    public Transform DorCurrentPath;
    MapManager mManager;
    Transform curStartDot;
    Camera mainCam;

    Transform startSyns;
    Transform endSyns;
    Transform BoxEnd;

    /// <summary>
    /// Returns the neighbor nearest BoxEnd that is not closed, or null when all are closed. A
    /// closed minimum is replaced by float.MaxValue so the next pass finds the next nearest:
    /// distances [4, 2, 7] with the second closed return the first neighbor. Ties go to the lower
    /// index.
    /// </summary>
    Transform MinDistanceRang(NeighborManager nManager)
    {
        List<float> range = new List<float>();
        for (int i = 0; i < nManager.Neighbor.Count; i++)
        {
            range.Add(Vector2.Distance(nManager.Neighbor[i].transform.position, BoxEnd.position));
        }
        for (int i = 0; i < nManager.Neighbor.Count; i++)
        {
            int index = range.IndexOf(range.Min());
            if (isClosed(nManager.Neighbor[index].transform))
            {
                range[index] = float.MaxValue;
            }
            if (!isClosed(nManager.Neighbor[index].transform))
            {
                return nManager.Neighbor[index].transform;
            }
        }
        return null;
    }

    /// <summary>
    /// True when cheked is in closeDot and false when closeDot is empty; Find's result converts to
    /// bool through Unity's null check.
    /// </summary>
    bool isClosed(Transform cheked)
    {
        for (int i = 0; i < closeDot.Count; i++)
        {
            if(closeDot.Find(curr=> curr == cheked))
            {
                return true;
            }
        }
        return false;
    }
    private void Start()
    {
        mainCam = Camera.main;
        mManager = GameObject.FindObjectOfType<MapManager>();
    }

    /// <summary>
    /// Runs one greedy walk per neighbor of BoxStart, each from curStartDot to the box at BoxEnd's
    /// position, stepping each time to the open neighbor nearest BoxEnd. The boxes a walk passes
    /// are closed, so later walks must avoid them, and a walk that dead-ends is discarded. After
    /// the last pass the route with the fewest boxes wins, the earliest on ties. No neighbors means
    /// no route is built; BoxStart equal to BoxEnd gives [BoxStart].
    /// </summary>
    void FindPath()
    {
        for (int i = 0; i < BoxStart.GetComponent<NeighborManager>().Neighbor.Count; i++)
        {
            Transform inBox = curStartDot;
            closeDot.Add(inBox);
            _allPath.Add(new List<Transform>());
            _allPath[_allPath.Count - 1].Add(inBox);
            while(inBox.position != BoxEnd.position)
            {
                inBox = MinDistanceRang(inBox.GetComponent<NeighborManager>());
                if(inBox == null)
                {
                    _allPath.Remove(_allPath[_allPath.Count - 1]);
                    break;
                }
                if(inBox.position != BoxEnd.position) { closeDot.Add(inBox); }
                _allPath[_allPath.Count - 1].Add(inBox);
            }
            if(inBox != null && inBox.position == BoxEnd.position) { curStartDot = BoxStart; }

            if(i == BoxStart.GetComponent<NeighborManager>().Neighbor.Count - 1)
            {
                List<int> _path = new List<int>();
                for (int c = 0; c < _allPath.Count; c++)
                {
                    _path.Add(_allPath[c].Count);
                }
                if(_allPath.Count > 0)
                {
                    int bestP = _path.Count>0? _path.IndexOf(_path.Min()) :0;
                    CurBox = _allPath[bestP];
                    BuildPath(_allPath[bestP]);
                }
            }
        }
    }

    /// <summary>
    /// In each box, VSynsLine walks the dots from the entry dot to the exit dot. The first box
    /// enters at startSyns and the last exits at endSyns; between boxes, each side uses its dot
    /// nearest the other box's center.
    /// </summary>
    void BuildPath(List<Transform> _path)
    {
        for (int i = 0; i < _path.Count; i++)
        {
            if(_path.Count == 1)
            {
                VSynsLine(_path[i].GetChild(0), startSyns, endSyns);
            }
            else if (i == 0)
            {
                VSynsLine(_path[i].GetChild(0), startSyns, keyDotNext(_path[i], _path[i + 1]));
            }
            else
            {
                // Records the previous box's exit dot and this box's entry dot; the entry dot, now
                // last in _dotKeys, starts the walk through this box.
                Transform oldBox = _path[i - 1];
                _dotKeys.Add(keyDotNext(oldBox, _path[i]).gameObject);
                _dotKeys.Add(keyDotNext(_path[i], oldBox).gameObject);

                if (i < _path.Count-1)
                {
                    VSynsLine(_path[i].GetChild(0), _dotKeys[_dotKeys.Count - 1].transform, keyDotNext(_path[i], _path[i + 1]));
                }
                else
                {
                    VSynsLine(_path[i].GetChild(0), _dotKeys[_dotKeys.Count - 1].transform, endSyns);
                }
            }
            if (i == _path.Count - 1)
            {
                print("Path complite | " + _path[i].name);
            }
        }
    }
    /// <summary>
    /// AllClear runs after the start box and dot are chosen but before the dot is pushed, so
    /// startSyns becomes the first entry of the new _dotKeys. ContainerBox must not be empty, since
    /// Min throws on an empty list.
    /// </summary>
    void CreatePlayerPos()
    {
        List<float> boxStart = new List<float>();
        for (int i = 0; i < ContainerBox.Count; i++)
        {
            boxStart.Add(Vector2.Distance(Player.position, ContainerBox[i].transform.position));
        }
        GameObject bestBox = ContainerBox[boxStart.IndexOf(boxStart.Min())];
        BoxStart = bestBox.transform;
        curStartDot = BoxStart;

        List<float> curDotStart = new List<float>();
        for (int i = 0; i < bestBox.transform.GetChild(0).childCount; i++)
        {
            curDotStart.Add(Vector2.Distance(Player.position, bestBox.transform.GetChild(0).GetChild(i).position));
        }
        GameObject targetDot = bestBox.transform.GetChild(0).GetChild(curDotStart.IndexOf(curDotStart.Min())).gameObject;
        startSyns = targetDot.transform;

        AllClear();

        Target.SetActive(false);
        Line.gameObject.SetActive(false);
        _dotKeys.Add(targetDot);
    }
    /// <summary>
    /// Picks the box nearest the mouse's world point as BoxEnd and that box's nearest dot as
    /// endSyns, builds the route, then appends that dot last to _dotKeys. It relies on
    /// CreatePlayerPos having set BoxStart and startSyns and cleared the lists, as CreateTarget
    /// does.
    /// </summary>
    void TargetPlayer()
    {
        Vector3 pv = new Vector3(mainCam.ScreenToWorldPoint(Input.mousePosition).x, mainCam.ScreenToWorldPoint(Input.mousePosition).y, 0);

        print(pv);
        List<float> boxRang = new List<float>();
        for (int i = 0; i < ContainerBox.Count; i++)
        {
            boxRang.Add(Vector2.Distance(pv, ContainerBox[i].transform.position));
        }

        GameObject targetBox = ContainerBox[boxRang.IndexOf(boxRang.Min())];
        BoxEnd = targetBox.transform;

        List<float> fastRang = new List<float>();
        for (int i = 0; i < targetBox.transform.GetChild(0).childCount; i++)
        {
            fastRang.Add(Vector2.Distance(pv,targetBox.transform.GetChild(0).GetChild(i).position));
        }
        GameObject targetDot = targetBox.transform.GetChild(0).GetChild(fastRang.IndexOf(fastRang.Min())).gameObject;

        endSyns = targetDot.transform;

        FindPath();
        _dotKeys.Add(targetDot);

        if(Target.activeSelf == false)
        {
            Target.SetActive(true);
        }
        Target.transform.position = new Vector3(targetDot.transform.position.x,targetDot.transform.position.y,Player.transform.position.z);
        BuildCurrentPath();
    }
    /// <summary>
    /// Same as TargetPlayer but for a given point, and it calls CreatePlayerPos itself first.
    /// </summary>
    public void TargetVectorPos(Vector2 newPos)
    {
        CreatePlayerPos();
        Vector3 pv = new Vector3(newPos.x, newPos.y,0);

        List<float> boxRang = new List<float>();
        for (int i = 0; i < ContainerBox.Count; i++)
        {
            boxRang.Add(Vector2.Distance(pv, ContainerBox[i].transform.position));
        }

        GameObject targetBox = ContainerBox[boxRang.IndexOf(boxRang.Min())];
        BoxEnd = targetBox.transform;

        List<float> fastRang = new List<float>();
        for (int i = 0; i < targetBox.transform.GetChild(0).childCount; i++)
        {
            fastRang.Add(Vector2.Distance(pv, targetBox.transform.GetChild(0).GetChild(i).position));
        }
        GameObject targetDot = targetBox.transform.GetChild(0).GetChild(fastRang.IndexOf(fastRang.Min())).gameObject;

        endSyns = targetDot.transform;

        FindPath();
        _dotKeys.Add(targetDot);

        if (Target.activeSelf == false)
        {
            Target.SetActive(true);
        }
        Target.transform.position = new Vector3(targetDot.transform.position.x, targetDot.transform.position.y, Player.transform.position.z);
        BuildCurrentPath();

        mManager.ImageTarget.gameObject.SetActive(true);
    }
    /// <summary>
    /// Appends box.parent's dots between start and end in allDot order, with start included and end
    /// excluded. Indexes 2 to 5 add 2, 3, 4; indexes 5 to 2 add 5, 4, 3; equal indexes add nothing.
    /// The excluded end is pushed later, either as the next box's exit-dot record or as the target
    /// dot.
    /// </summary>
    void VSynsLine(Transform box, Transform start, Transform end)
    {
        List<Transform> path = new List<Transform>();
        for (int i = 0; i < box.parent.GetComponent<NeighborManager>().allDot.Count; i++)
        {
            path.Add(box.parent.GetComponent<NeighborManager>().allDot[i]);
        }

        int posS = path.IndexOf(start);
        int posEnd = path.IndexOf(end);
        for (int i = posS; posS < posEnd ? i < posEnd : i > posEnd; i = posS < posEnd ? i + 1 : i - 1)
        {
            _dotKeys.Add(path[i].gameObject);
        }
    }

    /// <summary>
    /// Returns the dot of oldBox nearest newBox's center, which is the crossing point between
    /// adjacent boxes.
    /// </summary>
    Transform keyDotNext(Transform oldBox, Transform newBox)
    {
        List<float> curDot = new List<float>();
        for (int i = 0; i < oldBox.transform.GetChild(0).childCount; i++)
        {
            curDot.Add(Vector2.Distance(oldBox.transform.GetChild(0).GetChild(i).position, newBox.position));
        }

        return oldBox.transform.GetChild(0).GetChild(curDot.IndexOf(curDot.Min()));
    }

    /// <summary>
    /// Cloning runs from last to first, so the line goes from the target dot back to the start.
    /// Points use the clones' positions local to DorCurrentPath, and _dotCurrentKeys is not cleared
    /// here, so each call made without AllClear appends to it.
    /// </summary>
    public void BuildCurrentPath()
    {
        Line.gameObject.SetActive(true);
        for (int i = _dotKeys.Count - 1; i > -1; i--)
        {
            GameObject dot = Instantiate(_dotKeys[i], DorCurrentPath);
            dot.transform.position = _dotKeys[i].transform.position;
            _dotCurrentKeys.Add(dot.transform);
        }
        Line.positionCount = _dotCurrentKeys.Count;
        for (int i = Line.positionCount-1; i > -1; i--)
        {
            Line.SetPosition(i,_dotCurrentKeys[i].transform.localPosition);
        }
    }

    public void CreateTarget()
    {
        if (mManager.isOpenedMap && GlobalData.TutorialStage != 0)
        {
            CreatePlayerPos();
            TargetPlayer();
            mManager.ImageTarget.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed and the loop visits
    /// each child.
    /// </summary>
    public void AllClear()
    {
        for (int i = 0; i < DorCurrentPath.childCount; i++)
        {
            Destroy(DorCurrentPath.GetChild(i).gameObject);
        }
        closeDot.Clear();
        _allPath.Clear();
        _dotKeys.Clear();
        _dotCurrentKeys.Clear();
        CurBox.Clear();
    }

}
