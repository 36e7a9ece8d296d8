/*
 * Slides the camera rig horizontally each frame to follow the tagged Player. It leads ahead of the
 * player's facing and stops at two border transforms so the view does not pass them. Nothing moves
 * until both borders are assigned.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public Transform[] borders = new Transform[2];

    GameObject player;
    Camera mainCam;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        mainCam = transform.GetChild(0).GetComponent<Camera>();
    }

    void Update()
    {
        Manager();
    } 

    void Manager()
    {
        if(borders[0] != null && borders[1] != null)
        {
            // These are full 2D distances, so a vertical offset from a border also counts.
            float xBorder1 = Vector2.Distance(borders[0].position, player.transform.position);
            float xBorder2 = Vector2.Distance(borders[1].position, player.transform.position);
            float xPos = 0;

            if (xBorder1 > 6 && xBorder2 > 6)
            {
                // aspect times orthographicSize is half the visible width, so the border targets
                // put a view edge on the border. With aspect 1.78 and size 5, the camera centers
                // 8.9 units inside it. Lerp by deltaTime*5 eases toward the target each frame
                // instead of jumping. Facing is read from localScale.x being exactly 1 or -1.
                xPos = xBorder1 <= 11.85f && player.transform.localScale.x == 1 ? Mathf.Lerp(transform.position.x, borders[0].position.x + mainCam.aspect * mainCam.orthographicSize, Time.deltaTime * 5) : 
                    xBorder2 <= 11.85f && player.transform.localScale.x == -1 ? Mathf.Lerp(transform.position.x, borders[1].position.x - mainCam.aspect * mainCam.orthographicSize, Time.deltaTime * 5) :
                    Mathf.Lerp(transform.position.x, player.transform.localScale.x == 1 ? player.transform.position.x - 3 : player.transform.position.x + 3, Time.deltaTime * 5);
            }
            else if(xBorder1 <= 6)
            {
                // Within 6 units of the first border the camera pins to it whatever the facing.
                // This branch wins when both borders are that close.
                xPos = Mathf.Lerp(transform.position.x, borders[0].position.x + mainCam.aspect * mainCam.orthographicSize, Time.deltaTime * 5);
            }
            else if(xBorder2 <= 6)
            {
                xPos = Mathf.Lerp(transform.position.x, borders[1].position.x - mainCam.aspect * mainCam.orthographicSize, Time.deltaTime * 5);
            }

            transform.position = new Vector3(xPos, transform.position.y, transform.position.z);
        }
    }
}
