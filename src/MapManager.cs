/*
 * Tracks the player's progress along a level's chain of dots and mirrors it on a minimap, where a
 * marker eases toward the nearest dot and a compass needle slides across a bar. As the nearest dot
 * changes, copies of dots are added to or trimmed from PathManager's trail list, and a
 * LineRenderer's point count is kept in step with that list. Start must run before Update, because
 * it caches the managers and the border distance that every later step divides by. OpenMap and
 * CloseMap move the Map transform between a full view and a scaled, masked inset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MapManager : MonoBehaviour
{
    public Transform Map;
    public Transform playerPoint;
    public Transform Player;
    public Animator GrayPanel;
    public Material[] materialFromLine;
    public LineRenderer Line;


    public Transform ImagePlayer;
    public Transform ImageTarget;

    public Sprite SpriteDeadPlayer;

    public Mask MaskComponent;


    [Space(10)]
    public Transform Compas;

    /// <summary>
    /// Set by the open and close coroutines only after their 0.25 second delay, and cleared
    /// straight away in Update on death so that the close coroutine starts once rather than every
    /// frame.
    /// </summary>
    public bool isOpenedMap;

    private GameManager gManager;
    private CameraManager cManager;
    private PathManager pManager;

    /// <summary>
    /// World position of the dot nearest the player, which playerPoint eases toward.
    /// </summary>
    private Vector2 currentDotPos;

    /// <summary>
    /// Inset position chosen by RePosMap and restored on close; it stays at zero until RePosMap
    /// runs.
    /// </summary>
    private Vector2 currentPosMap;

    private float generalDist;

    /// <summary>
    /// Both indexes start at -1 so Start can tell that the last-visited dot has not been set yet.
    /// </summary>
    private int curnumDot = -1;
    private int numberDot = -1;

    private void Start()
    {
        cManager = FindObjectOfType<CameraManager>();
        pManager = FindObjectOfType<PathManager>();
        gManager = FindObjectOfType<GameManager>();

        // Distance between the two camera borders; the level's dots are treated as evenly spread
        // over it.
        generalDist = Vector2.Distance(cManager.borders[0].transform.position, cManager.borders[1].transform.position);

        float DotDist = generalDist / pManager.ContainerBox.Find(x => x.name == gManager.currentNameLevel).transform.GetChild(0).childCount;

        float playerDist = Vector2.Distance(Player.position, cManager.borders[0].position);

        // Example: a border distance of 100 and 10 dots give a spacing of 10, so a player 37 units
        // from the first border rounds to dot 4, clamped to the range 0 to 9.
        numberDot = Mathf.Clamp(Mathf.RoundToInt(playerDist / DotDist), 0, pManager.ContainerBox.Find(x => x.name == gManager.currentNameLevel).transform.GetChild(0).childCount - 1);

        currentDotPos = pManager.ContainerBox.Find(x => x.name == gManager.currentNameLevel).transform.GetChild(0).GetChild(numberDot).position;
        playerPoint.position = currentDotPos;

        // Marks the starting dot as already visited, so the first Update does not add a trail
        // marker for it.
        if(curnumDot == -1)
            curnumDot = numberDot;
    }

    void Update()
    {
        // Death swaps the marker for the dead sprite and forces the map shut through the coroutine
        // directly, without the banner call that CloseMap makes.
        if(gManager.isPlayerDead)
        {
            ImagePlayer.GetComponent<Image>().sprite = SpriteDeadPlayer;
            ImagePlayer.GetComponent<Image>().color = Color.red;
            ImagePlayer.rotation = Quaternion.identity;

            if(isOpenedMap)
            {
                StartCoroutine(CloseMapCorountine());
                isOpenedMap = false;
            }
        } 
        else
        {
            PathPlayerManager();

            ImagePlayer.position = playerPoint.position;
            ImagePlayer.rotation = playerPoint.rotation;            

            ImageTarget.position = pManager.Target.transform.position;
            ImageTarget.GetComponent<Image>().enabled = pManager.Target.activeSelf;
        }
    }

    /// <summary>
    /// Recomputes the nearest dot each frame, moves the marker and compass toward it, and grows or
    /// trims the trail when the dot index changes.
    /// </summary>
    private void PathPlayerManager()
    {
        // The "house" level has no dot chain, so nothing is tracked there.
        if(gManager.currentNameLevel == "house")
            return;

        float DotDist = generalDist / pManager.ContainerBox.Find(x => x.name == gManager.currentNameLevel).transform.GetChild(0).childCount;

        float playerDist = Vector2.Distance(Player.position, cManager.borders[0].position);
        int LenghtDots = pManager.ContainerBox.Find(x => x.name == gManager.currentNameLevel).transform.GetChild(0).childCount;

        numberDot = Mathf.RoundToInt(playerDist / DotDist);
        if(numberDot < 0)
        {
            numberDot = 0;
        }
        else if(numberDot > LenghtDots-1)
        {
            numberDot = LenghtDots-1;
        }

        currentDotPos = pManager.ContainerBox.Find(x => x.name == gManager.currentNameLevel).transform.GetChild(0).GetChild(numberDot).position;

        // The needle's x coordinate is measured from the bar's centre. Example: a width of 400, 10
        // dots and dot 3 give 400/10*3 - 200 = -80.
        Vector2 compaspos = new Vector2(Compas.GetComponent<RectTransform>().rect.width / LenghtDots  * numberDot - Compas.GetComponent<RectTransform>().rect.width * 0.5f, Compas.GetChild(0).localPosition.y);
        

        // The step is proportional to the remaining distance, so the marker covers part of the gap
        // each frame and slows as it arrives.
        playerPoint.position = Vector2.MoveTowards(playerPoint.position, currentDotPos, Time.deltaTime * (Vector2.Distance(playerPoint.position, currentDotPos)));
        Compas.GetChild(0).localPosition = compaspos;


        // The vector runs from the target dot back to the marker; adding 90 degrees below turns
        // this angle into the facing used for the marker's rotation.
        Vector3 difference =  playerPoint.position - (Vector3)currentDotPos;
        difference.Normalize();

        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        playerPoint.rotation = Quaternion.Lerp(playerPoint.rotation, Quaternion.Euler(0f, 0f, rotationZ + 90f), Time.deltaTime * 5f);

        // With an empty trail there is nothing to trim or extend, and the auto-clear below is
        // skipped too.
        if (pManager._dotCurrentKeys.Count  <= 0)
            return;
        



        if(curnumDot != numberDot)
        {
            // A Unity object used as a condition is false when Find returns null, so this branch
            // means the player has come back to a dot that already has a trail marker.
            if(pManager._dotCurrentKeys.Find(x => x.position == pManager.ContainerBox.Find(a => a.name == gManager.currentNameLevel).transform.GetChild(0).GetChild(numberDot).position))
            {
                GameObject toDestroy = pManager._dotCurrentKeys.Find(x => x.position == pManager.ContainerBox.Find(a => a.name == gManager.currentNameLevel).transform.GetChild(0).GetChild(numberDot).position).gameObject;
                // The loop has no increment because each Remove shifts the next marker into index
                // i; it deletes that marker and all later ones, and removes one line point for
                // each.
                for (int i = pManager._dotCurrentKeys.IndexOf(toDestroy.transform); i < pManager._dotCurrentKeys.Count;)
                {
                    Transform currentDot = pManager._dotCurrentKeys[i];
                    pManager._dotCurrentKeys.Remove(currentDot);
                    Destroy(currentDot.gameObject);
                    Line.positionCount--;
                }
            }
            else
            {
                // Moving onto a new dot appends a copy of it under the trail parent and adds a
                // matching line point at the end.
                Line.positionCount++;
                GameObject midlle = Instantiate(pManager.ContainerBox.Find(a => a.name == gManager.currentNameLevel).transform.GetChild(0).GetChild(numberDot).gameObject
                    ,pManager.DorCurrentPath);
                midlle.transform.position = pManager.ContainerBox.Find(a => a.name == gManager.currentNameLevel).transform.GetChild(0).GetChild(numberDot).position;
                pManager._dotCurrentKeys.Add(midlle.transform);

                Line.SetPosition(Line.positionCount - 1, midlle.transform.localPosition);
            }

            curnumDot = numberDot;
        }


        //========Автовыключение путей=======
        if (GlobalData.TutorialStage < 3)
            return;

        // After tutorial stage 3, the trail is cleared when no boxes remain in CurBox or when the
        // last one is named after the current level.
        if (pManager.CurBox.Count > 0)
        {
            if (gManager.currentNameLevel == pManager.CurBox[pManager.CurBox.Count - 1].name)
            {
                ClearDotPath();
            }
        }
        else
        {
            ClearDotPath();
        }
    }


    /// <summary>
    /// Hides the line and target icon and hands the rest of the clearing to PathManager.AllClear.
    /// </summary>
    public void ClearDotPath()
    {
        Line.gameObject.SetActive(false);
        ImageTarget.gameObject.SetActive(false);
        pManager.AllClear();
    }

    public void RePosMap(string name)
    {
        if (gManager.currentNameLevel == "house")
            return;
            
        // Each name puts the inset map at one point of a four by four grid of offsets; an unknown
        // name leaves the position unchanged.
        switch(name)
        {
            case "A1": 
            Map.localPosition = new Vector3(256,-256, Map.localPosition.z);
            break;
            case "A2": 
            Map.localPosition = new Vector3(256,-85, Map.localPosition.z);
            break;
            case "A3": 
            Map.localPosition = new Vector3(256,85, Map.localPosition.z);
            break;
            case "A4": 
            Map.localPosition = new Vector3(256,256, Map.localPosition.z);
            break;


            case "B1": 
            Map.localPosition = new Vector3(85,-256, Map.localPosition.z);
            break;
            case "B2": 
            Map.localPosition = new Vector3(85,-85, Map.localPosition.z);
            break;
            case "B3": 
            Map.localPosition = new Vector3(85,85, Map.localPosition.z);
            break;
            case "B4": 
            Map.localPosition = new Vector3(85,256, Map.localPosition.z);
            break;


            case "C1": 
            Map.localPosition = new Vector3(-85,-256, Map.localPosition.z);
            break;
            case "C2": 
            Map.localPosition = new Vector3(-85,-85, Map.localPosition.z);
            break;
            case "C3": 
            Map.localPosition = new Vector3(-85,85, Map.localPosition.z);
            break;
            case "C4": 
            Map.localPosition = new Vector3(-85,256, Map.localPosition.z);
            break;


            case "D1": 
            Map.localPosition = new Vector3(-256,-256, Map.localPosition.z);
            break;
            case "D2": 
            Map.localPosition = new Vector3(-256,-85, Map.localPosition.z);
            break;
            case "D3": 
            Map.localPosition = new Vector3(-256,85, Map.localPosition.z);
            break;
            case "D4": 
            Map.localPosition = new Vector3(-256,256, Map.localPosition.z);
            break;

        }

        // Saved so that CloseMapCorountine can put the map back at this inset position.
        currentPosMap = Map.localPosition;

        // The borders may have moved, so the spacing used in PathPlayerManager is recomputed here.
        generalDist = Vector2.Distance(cManager.borders[0].transform.position, cManager.borders[1].transform.position);

    }

    public void OpenMap()
    {
        // Both OpenMap and CloseMap do nothing after death, and each also shows or hides the ad
        // banner.
        if(!gManager.isPlayerDead)
        {
            StartCoroutine(OpenMapCorountine());
            FindObjectOfType<Admob_Runner>().BannerManager(false);
        }
    }
    public void CloseMap()
    {
        if(!gManager.isPlayerDead)
        {
            StartCoroutine(CloseMapCorountine());
            FindObjectOfType<Admob_Runner>().BannerManager(true);
        }
    }

    /// <summary>
    /// The gray panel covers the screen for 0.25 seconds before the map is reparented, so the
    /// switch happens behind it.
    /// </summary>
    IEnumerator OpenMapCorountine()
    {
        GrayPanel.Play("Close");
        yield return new WaitForSeconds(0.25f);
        GrayPanel.Play("Open");
        Map.SetParent(transform);
        Map.localPosition = Vector2.zero;
        Map.localScale = Vector2.one;
        // Hides the inset holder, since the map has just been moved out of it into the full view.
        transform.GetChild(0).gameObject.SetActive(false);
        isOpenedMap = true;
        Line.material = materialFromLine[0];
        MaskComponent.enabled = false;
    }
    IEnumerator CloseMapCorountine()
    {
        GrayPanel.Play("Close");
        yield return new WaitForSeconds(0.25f);
        GrayPanel.Play("Open");
        // Puts the map back under the inset holder's first child, where the mask applies once it
        // is re-enabled below.
        Map.SetParent(transform.GetChild(0).GetChild(0));
        Map.localPosition = currentPosMap;
        Map.localScale = new Vector2(0.7f,0.7f);
        transform.GetChild(0).gameObject.SetActive(true);
        Line.material = materialFromLine[1];
        isOpenedMap = false;
        MaskComponent.enabled = true;
    }
}
