/*
 * Turns touches on a UI joystick into input for the player: the left stick sets movement and the
 * right stick sets attack. Pressing marks input active and handles the touch as a drag. Dragging
 * updates the knob and the rounded direction, and releasing recenters the knob and clears the
 * active flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    public bool isRightJoystick;
    private Image bgImage;
    private Image joystickImg;

    PlayerController pController;
    private Vector3 inputVector;

    void Start()
    {
        bgImage = GetComponent<Image>();        
        joystickImg = transform.GetChild(0).GetComponent<Image>();
        pController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
    }


    public void OnDrag(PointerEventData eventData)
    {
        Vector2 pos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(bgImage.rectTransform, eventData.position, eventData.pressEventCamera, out pos))
        {
            // The local position is divided by the background size, then doubled and shifted by
            // 0.25. A touch 40 units right on a 100-wide background gives 0.4 and then x = 0.55,
            // which rounds to 1 in the player input.
            pos.x = (pos.x / bgImage.rectTransform.sizeDelta.x);
            pos.y = (pos.y / bgImage.rectTransform.sizeDelta.y);

            inputVector = new Vector3(pos.x * 2 - 0.25f, 0, pos.y * 2 - 0.25f);            
            inputVector = (inputVector.magnitude > 1.0f) ? inputVector.normalized : inputVector;

            // Only the x axis moves the knob, offset by x times width/2.5.
            joystickImg.rectTransform.anchoredPosition = new Vector3(inputVector.x * (bgImage.rectTransform.sizeDelta.x / 2.5f), 0);

            if (!isRightJoystick) pController.InputMobileVectorMove = new Vector2(Mathf.RoundToInt(inputVector.x), Mathf.RoundToInt(inputVector.y));
            else pController.InputMobileVectorAttack = new Vector2(Mathf.RoundToInt(inputVector.x), Mathf.RoundToInt(inputVector.y));
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
        if (!isRightJoystick) pController.isMobileInput = true;
        else pController.isAttackMobile = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        inputVector = Vector3.zero;
        joystickImg.rectTransform.anchoredPosition = Vector3.zero;

        if (!isRightJoystick) pController.isMobileInput = false;
        else pController.isAttackMobile = false;
    }
}
