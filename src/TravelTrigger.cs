/*
 * Handles zone exits and house doors for the player. A collider with x offset -1 or 1 travels as
 * soon as the player crosses the trigger's x position in that direction. An offset of 0 marks a
 * trigger that only shows a travel button while the player stands inside it. House-tagged triggers
 * instead show the house button and pick the house by parsing the object's name as an index.
 */
using UnityEngine;

public class TravelTrigger : MonoBehaviour
{
    GameObject player;
    BoxCollider2D _collider;
    GameManager gManager;
    bool isButtonActive, isButtonHouseActive, isTriggerHouse, isTrigger;

    private void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        _collider = GetComponent<BoxCollider2D>();
        gManager = FindObjectOfType<GameManager>();
    }

    private void OnEnable()
    {
        if (!isTriggerHouse)
        {
            if (gManager.TravelButtonHouse.activeSelf)
            {
                gManager.TravelButtonHouse.SetActive(false);
            }
        }

    }

    void Update()
    {
        Manage();

    }

    void Manage()
    {
        // Travel gets the object name and is called on every frame the player stays past the line.
        if (_collider.offset.x == -1 && player.transform.position.x <= transform.position.x)
        {
            Travel(this.name);
        }
        if (_collider.offset.x == 1 && player.transform.position.x >= transform.position.x)
        {
            Travel(this.name);
        }

        // The trigger callbacks set and clear isTrigger and isButtonActive together, so the button
        // mirrors whether the player is inside.
        if (_collider.offset.x == 0)
        {
            if (isTrigger)
                gManager.TravelButton.SetActive(isButtonActive);
        }

    }

    void Travel(string nameCase)
    {
        gManager.Travel(nameCase);

    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if (!col.CompareTag("Player")) return;
        if (CompareTag("Travel house trigger"))
        {
            isTriggerHouse = true;
            isButtonHouseActive = true;
            // The object's name must be an integer that is a valid AllHouses index, or int.Parse
            // or the list lookup throws.
            gManager.targetHouse = gManager.AllHouses[int.Parse(this.name)];
            gManager.TravelButtonHouse.SetActive(true);

            if (FindObjectOfType<TutorialManager>().step > 3)
            {
                gManager.TravelButtonHouse.SetActive(false);
            }
        }
        else
        {
            if (_collider.offset.x != 0) return;
            if (GlobalData.TutorialStage >= 3)
            {
                isTrigger = true;
                isButtonActive = true;
                gManager.NameLevelTrigger = this.name;
            }
            else if (GlobalData.TutorialStage == 0)
            {
                // During the first tutorial stage, the level exit unlocks only at tutorial step 3,
                // once the player has a weapon and at least one kit. Stages 1 and 2 never enable
                // it here.
                if (FindObjectOfType<TutorialManager>().step == 3 && player.GetComponent<PlayerController>().CurrentWeapon != null && player.GetComponent<PlayerController>().KitCount >0)
                {
                    isTrigger = true;
                    isButtonActive = true;
                    gManager.NameLevelTrigger = this.name;
                }
            }

        }

    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (!col.CompareTag("Player")) return;
        if (CompareTag("Travel house trigger"))
        {
            isTriggerHouse = false;
            isButtonHouseActive = false;
            gManager.targetHouse = null;
            gManager.TravelButtonHouse.SetActive(false);
        }
        else
        {
            if (_collider.offset.x == 0)
            {

                isTrigger = false;
                isButtonActive = false;
                gManager.TravelButton.SetActive(false);
            }
        }

    }
}
