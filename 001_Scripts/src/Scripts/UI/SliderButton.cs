/*
 * Two-position toggle slider. A click sets the handle moving each frame by moveSpeed toward the
 * other end. When value reaches 0 or 1, movement stops, changeState swaps the sprites, and
 * OnChange fires. Each frame the handle's x is placed at handleParentWidth times value. Pointer
 * down and up dim and restore the images when lucency is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

[AddComponentMenu("UI/SliderButton", 27)]
public class SliderButton : MonoBehaviour,IPointerDownHandler,IPointerClickHandler,IPointerUpHandler,IDragHandler
{
    private enum handlerState{
        left = 0,
        right = 1,
    }
    
    public Image BgImg;
    public Image handleImg;
    public Sprite BgHighlightedSprite;
    public Sprite BgPressedSprite;
    public Sprite handleHighlightedSprite;
    public Sprite handlePressedSprite;
    public RectTransform handleParent;
    public RectTransform handle;

    Color color = new Color ( 1f, 1f, 1f );
    
    private float handleParentWidth;
    /// <summary>
    /// True while the handle travels between ends; set by a click and cleared only when limitValue
    /// reaches 0 or 1.
    /// </summary>
    private bool isMove;
    private float handlePosX;
    private float handlePosY;

    [Range(0,1)]
    public float moveSpeed = 0.1f;

    [Range(0,1)]
    public float value;
    public bool lucency = false;

    private handlerState nowState;
    
    public UnityEvent OnChange = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick();
    }
    
    public void OnPointerDown(PointerEventData eventData){
        if (lucency)
        {
            // The shared color field is reused: the background drops to 0.9 alpha and the handle
            // to 0.95; OnPointerUp restores both to 1.
            color.a = 0.9f;
		    BgImg.color = color;
            color.a = 0.95f;
		    handleImg.color = color;
        }


    }

    public void OnPointerUp(PointerEventData eventData){
        if (lucency)
        {
            color.a = 1f;
		    BgImg.color = color;
		    handleImg.color = color;
        }
    }

    void Start () {
        isMove = false;
        // Travel distance is this control's width plus handleParent's width; if handleParent is
        // null it stays 0 and the handle never leaves x 0.
        if(handleParent!=null) handleParentWidth = transform.GetComponent<RectTransform>().sizeDelta.x + handleParent.sizeDelta.x;
        handlePosX = handle.sizeDelta.x;
        handlePosY = handle.sizeDelta.y;
        
    }
    
    // Update is called once per frame
    void Update () {
        if(isMove) StartMove();
        limitValue();
        handle.anchoredPosition = new Vector2(handleParentWidth*value,0);
    }

    private void limitValue(){
        if(isMove){
            // Clamping happens only during movement; with moveSpeed 0.1 a move from 0 takes about
            // ten frames, and any overshoot is clamped to exactly 1 before changeState and
            // OnChange run.
            if(value <= 0 || value >= 1){
                if(value <= 0){
                    value = 0;
                    isMove = false;
                    changeState((int)value);
                }
                else if(value >= 1){
                    value = 1;
                    isMove = false;
                    changeState((int)value);
                }

                OnChange.Invoke();
            }
        }
    }

    private void StartMove(){
        // nowState records which end the handle rests at, so left moves value up toward 1 and
        // right moves it down toward 0; it changes only at the ends, so a click mid-move keeps the
        // same direction.
        switch(nowState){
            case handlerState.left:
                value += moveSpeed;
            break;
            case handlerState.right:
                value -= moveSpeed;
            break;
            default:
            break;
        }
    }

    private void OnClick(){
        isMove = true;
    }

    public void changeState(int v){
        switch(v){
            case 1:
                BgImg.sprite = BgPressedSprite;
                handleImg.sprite = handlePressedSprite;
                nowState = handlerState.right;
            break;
            case 0:
                BgImg.sprite = BgHighlightedSprite;
                handleImg.sprite = handleHighlightedSprite;
                nowState = handlerState.left;
            break;
            default:
            break;
        }

        // value is set for any v, but only 0 and 1 swap sprites and state; calling this directly
        // positions the handle without raising OnChange.
        value = v;
    }

    public void OnDrag(PointerEventData eventData)
    {
        
    }
}
