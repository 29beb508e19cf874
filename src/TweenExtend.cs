/*
 * Adds pointer-driven or automatic tweens to a UI element through DOTween, chosen by
 * PressTransitionType. In Click mode without AutoScale, pressing scales the target down, and
 * releasing or losing selection scales it back up. With AutoScale, enabling the object plays one
 * shrink instead. Color mode tweens every Graphic under the target from BeginCol to EndCol, and
 * AnchorPos mode tweens the anchored position; each can loop back and forth without end. The
 * target is TargetObj or, when that is unset, this object; its RectTransform and Graphic list are
 * looked up once and cached.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class TweenExtend : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IDeselectHandler
{
    public TransitionType PressTransitionType;
    public GameObject TargetObj;
    
    private RectTransform _myRectTrans;

    [Header("Click")]
    public bool AutoScale = false;
    public Ease ScaleEase = Ease.Linear;
    public float TransitionScale_Up = 1.0f;
    public float TransitionScale_Down = 0.8f;
    public float TransitionDuration = 0.3f;

    [Header("Color")]
    public bool ColLoop = false;
    public float ColDuration = 0.5f;
    public Ease ColEase = Ease.Linear;
    public Color BeginCol = Color.white;
    public Color EndCol = Color.white;
    private Graphic[] _graphics;

    [Header("AnchorPos")]
    public bool AnchorLoop = false;
    public float AnchorDuration = 0.5f;
    public Ease AnchorEase = Ease.Linear;
    public Vector2 BeginAnchorPos = Vector2.zero;
    public Vector2 EndAnchorPos = Vector2.zero;

    #region Unity
    public RectTransform MyRectTrans
    {
        get
        {
            if(_myRectTrans == null)
            {
                GameObject obj = TargetObj;
                if(obj == null)
                    obj = gameObject;
                _myRectTrans = obj.GetComponent<RectTransform>();
            }
            return _myRectTrans;
        }
    }

    public Graphic[] Graphics
    {
        get
        {
            // Captured once, so Graphics added under the target later are not tweened.
            if(_graphics == null)
                _graphics = MyRectTrans.GetComponentsInChildren<Graphic>();
            return _graphics;
        }
    }

    protected override void Awake() 
    {
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if(PressTransitionType == TransitionType.Click && AutoScale)
        {
            // Starts from the "up" scale each time the object is enabled, then shrinks once with
            // no loop.
            MyRectTrans.localScale = Vector3.one * TransitionScale_Up;
            Tweener tweener = MyRectTrans.DOScale(TransitionScale_Down,TransitionDuration);
            tweener.SetEase(ScaleEase);
        }
        else if(PressTransitionType == TransitionType.Color)
        {
            if(Graphics != null)
            {
                for (int i = 0; i < Graphics.Length; i++) 
                {
                    Graphic graphic = Graphics[i];
                    // Killing the previous tween first makes each enable restart from BeginCol.
                    graphic.DOKill();
                    graphic.color = BeginCol;
                    Tweener tweener = graphic.DOColor(EndCol,ColDuration);
                    tweener.SetEase(ColEase);
                    if(ColLoop)
                        tweener.SetLoops(-1,LoopType.Yoyo);
                }
            }
        }
        else if(PressTransitionType == TransitionType.AnchorPos)
        {
            if(MyRectTrans != null)
            {
                // Clears a running position tween before snapping to the start, so re-enabling
                // restarts cleanly.
                MyRectTrans.DOKill();
                MyRectTrans.anchoredPosition = BeginAnchorPos;
                Tweener tweener = MyRectTrans.DOAnchorPos(EndAnchorPos,AnchorDuration);
                tweener.SetEase(AnchorEase);
                if(AnchorLoop)
                    tweener.SetLoops(-1,LoopType.Yoyo);
            }
        }
    }
    #endregion

    #region IEventInterface

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        TransitionIn();
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        TransitionOut();
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        TransitionOut();
    }

    #endregion

    protected virtual void TransitionIn()
    {
        // Press effects apply only in Click mode with AutoScale off; in any other case the pointer
        // does nothing.
        if(PressTransitionType != TransitionType.Click || AutoScale) return;
        MyRectTrans.DOScale(TransitionScale_Down,TransitionDuration);
    }

    protected virtual void TransitionOut()
    {
        if(PressTransitionType != TransitionType.Click || AutoScale) return;
        // Runs on pointer-up and on deselect, so losing focus while pressed still restores the
        // scale.
        MyRectTrans.DOScale(TransitionScale_Up,TransitionDuration);
    }
}
