/*
 * Keeps one active child of a ScrollRect's content snapped onto this object's own position, along
 * a single scroll axis. A drag records its start point, and when it ends a new index is chosen,
 * either by drag direction or by nearest child. SnapTo then clamps that index and MoveTo tweens
 * the content so that child lands here; when the tween completes, the listeners receive the index.
 * While zoom is on, Update rescales the children every frame by their distance from this point.
 * Nothing snaps or scales until Initial has run, shortly after Start; before that, SnapTo only
 * stores the index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

[LuaCallCSharp, RequireComponent(typeof(ScrollRect))]
public class ScrollSnap : UIBehaviour, IBeginDragHandler, IEndDragHandler
{
    [Tooltip("捕捉方式"), SerializeField, HideInInspector]
    protected SnapType mType = SnapType.Direction;

    /// <summary>
    /// Listener slots. The handle from AddSnapListener is the list count after adding, so it is the
    /// 1-based position of the slot.
    /// </summary>
    protected List<Action<int>> snap_callbacks = null;

    private ScrollRect _scrollrect = null;

    private bool _initial = false;

    private Vector2 _drag_start_pos;

    [Tooltip("是否缩放"), SerializeField, HideInInspector]
    protected bool mZoom = true;

    [Tooltip("运动时间"), SerializeField, HideInInspector]
    protected float tween_time = 0.3f;

    [Tooltip("捕捉的临界值"), SerializeField, HideInInspector]
    protected float snap_threshold = 10.0f;

    [Tooltip("缩放Item的范围"), SerializeField, HideInInspector]
    protected int zoom_index_range = 1;

    /// <summary>
    /// -1 means no item has been chosen yet; Initial turns any negative value into 0.
    /// </summary>
    private int _snapIndex = -1;


    /// <summary>
    /// Cached world-space gap between the first two children. Infinity means it has not been
    /// measured; once it is set it is never measured again.
    /// </summary>
    private Vector2 _child_dis = new Vector2(float.PositiveInfinity,float.PositiveInfinity);





    public virtual SnapType type { get { return mType; } }

    public virtual bool zoom{ get { return mZoom; } set{mZoom = value;} }

    public virtual int index { get { return _snapIndex; } set { _snapIndex = value; } }

    public ScrollRect scrollRect
    {
        get
        {
            if(_scrollrect == null)
                _scrollrect = GetComponent<ScrollRect>();
            return _scrollrect;
        }
    }

    /// <summary>
    /// Exactly one axis must be enabled. With both axes or neither, neither flag is true and every
    /// axis-specific branch below is skipped.
    /// </summary>
    private bool _snap_horizontal{get { return scrollRect.horizontal && !scrollRect.vertical;}}
    private bool _snap_vertical{get { return !scrollRect.horizontal && scrollRect.vertical;}}


    #region Unity
    protected override void Start() 
    {
        base.Start();
        // Delays Initial by the last frame's duration, so OnEndDrag and Update do nothing until it
        // runs.
        Invoke("Initial",Time.deltaTime);
    }

    private void Update()
    {
        if(!_initial)
            return;
        if(zoom)
            SetChildScale();
    }
    #endregion

    #region IEventInterface
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        _drag_start_pos = eventData.position;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if(!_initial)
            return;
        CaculateIndex(eventData.position);
        SnapTo();
    }
    #endregion

    #region API

    protected virtual void Initial()
    {
        _initial = true;

        // Any negative index becomes 0, so the check below always passes.
        index = index < 0?0:index;

        if(index >= 0)
            MoveTo(GetPos_ContentChild(index) - transform.position,0);

        InitialChild();
    }

    protected virtual void InitialChild()
    {
        int child_count = GetCountChildActive();
        // Walks siblings 0..N-1, where N is the number of active children, not the total child
        // count.
        for (int i = 0; i < child_count; i++) 
        {
            Transform trans = scrollRect.content.GetChild(i);
            trans.DOKill();
            trans.localScale = Vector3.one;
        }
    }

    protected virtual void CaculateIndex(Vector2 pos)
    {
        switch (type) 
        {
        case SnapType.Direction:
            Snap_Index_ByDir(pos);
            break;
        case SnapType.Nearst:
            Snap_Index_ByDis();
            break;
        }
    }

    protected virtual void Snap_Index_ByDir(Vector2 pos)
    {
        // A positive distance means a drag right (horizontal) or a drag down (vertical).
        float dis = 0.0f;
        if(_snap_horizontal)
            dis = pos.x - _drag_start_pos.x;
        else if(_snap_vertical)
            dis = _drag_start_pos.y - pos.y;

        // Only drags longer than the threshold step back; every other drag, including zero-length
        // ones, steps forward. With threshold 10 and index 3, a drag of +25 gives 2 and a drag of
        // +5 gives 4. Clamping happens later, in SnapTo.
        index = (dis > snap_threshold) ? index - 1 : index + 1;
    }

    protected virtual void Snap_Index_ByDis()
    {
        int child_count = GetCountChildActive();
        float min_dis = float.MaxValue;
        if(child_count>0)
        {
            for (int i = 0; i < child_count; i++) 
            {
                Transform trans = scrollRect.content.GetChild(i);
                float dis = GetDis_ChildToCenter(scrollRect.transform.position,trans.position);
                // A strict comparison keeps the earlier child on ties. With no active children,
                // index stays unchanged.
                if(dis < min_dis)
                {
                    min_dis = dis;
                    index = i;
                }
            }
        }
    }

    protected virtual float GetDis_ChildToCenter(Vector3 centerpos,Vector3 childpos)
    {
        // Only the snap axis counts. With no single axis every child ties at MaxValue.
        float dis = float.MaxValue;
        if(_snap_horizontal)
            dis = Mathf.Abs(childpos.x - centerpos.x);
        else if(_snap_vertical)
            dis = Mathf.Abs(childpos.y - centerpos.y);
        return dis;
    }

    protected virtual Vector3 GetPos_ContentChild(int _index)
    {
        return scrollRect.content.GetChild(_index).position;
    }

    /// <summary>
    /// 从 scrollview 里指定的item 开始捕捉 
    /// </summary>
    /// <param name="_index">index</param>
    public virtual void SnapTo(int _index = -1)
    {
        // Before Initial, a non-negative request is only stored; Initial later jumps to it without
        // a tween.
        if(!_initial)
        {
            if(_index >= 0)
                index = _index;                
            return;
        }
        
        if(_index >= 0)
            index = _index;

        index = Math.Max(0,index);
        // Clamps to 0..activeCount-1, so an index pushed past either end by a directional drag
        // rests on the last or first item.
        index = Math.Min(GetCountChildActive() - 1,index);
        MoveTo(GetPos_ContentChild(index) - transform.position);
    }

    /// <summary>
    /// 从 scrollview 里指定的item 开始捕捉 
    /// </summary>
    public virtual void SnapTo(Transform _trans)
    {
        int _index = _trans.GetSiblingIndex();
        // Selecting the current item does nothing: no move and no callbacks.
        if(index == _index)
            return;
        SnapTo(_index);
    }

    /// <summary>
    /// 运动move into 位置
    /// </summary>
    protected virtual void MoveTo(Vector3 offset,float _time = -1)
    {
        // -1 is the marker for "use tween_time".
        float time = (_time != -1) ? _time : tween_time;

        // Stops any move already running so two tweens don't drive the content at once. By
        // DOTween's default, a killed tween does not fire its OnComplete.
        scrollRect.content.DOKill();
        Vector3 pos3 = new Vector3();
        if (_snap_horizontal)
            pos3 = new Vector3(scrollRect.content.position.x - offset.x, scrollRect.content.position.y, scrollRect.content.position.z);
        else if(_snap_vertical)
            pos3 = new Vector3(scrollRect.content.position.x, scrollRect.content.position.y - offset.y, scrollRect.content.position.z);
        
        // An instant jump sets the position directly and skips the listeners.
        if (time == 0){
            scrollRect.content.position = pos3;
        }else{
            Tweener tweener = scrollRect.content.DOMove(pos3,time);
            tweener.OnComplete(( ) =>
                {
                    ExtrudeSnapCB();
                });
            tweener.SetEase(Ease.OutCubic);
        }
    }

    /// <summary>
    /// child缩放
    /// </summary>
    protected virtual void SetChildScale()
    {
        // Any value below 1 turns scaling off.
        if(zoom_index_range < 1)
            return;
        int child_count = GetCountChildActive();
        float Lenth = 0.0f;
        if(_snap_horizontal) //水平
            Lenth = scrollRect.content.rect.width;
        else if(_snap_vertical) //垂直
            Lenth = scrollRect.content.rect.height;
        // A zero-sized content (for example before layout) skips the whole pass.
        if(Lenth == 0.0f)
            return;
        Vector2 childDis = GetChildDis();
        if(child_count > 0)
        {
            // A lone child locks scrolling, is pulled back to the centre on every Update and keeps
            // full size.
            if(child_count == 1)
            {
                SetScrollEnable(false);
                SnapTo(0);
                scrollRect.content.GetChild(0).localScale = Vector3.one;
                return;
            }

            SetScrollEnable(true);

            for (int i = 0; i < child_count; i++) 
            {
                Transform trans = scrollRect.content.GetChild(i);
                Vector2 posDis = (Vector2)trans.position - (Vector2)transform.position;
                float posD = 0.0f;
                float childD = 0.0f;
                if(_snap_horizontal)
                {
                    posD = Mathf.Abs(posDis.x);
                    childD = Mathf.Abs(childDis.x);
                }
                else if(_snap_vertical)
                {
                    posD = Mathf.Abs(posDis.y);
                    childD = Mathf.Abs(childDis.y);
                }
                // Stops the pass until the gap between the first two children is known.
                if(childD == float.PositiveInfinity)
                    return;
                // Scale falls linearly from 1 at the centre to 0.8 at one child gap away, then
                // stays at 0.8. With a gap of 200 and a child 50 away, rate = 0.25 and the scale
                // is 0.95.
                if(posD > childD)
                    trans.localScale = Vector3.one * 0.8f;
                else{
                    float rate = posD/childD;
                    trans.localScale = Vector3.one * Mathf.Lerp(1.0f,0.8f,rate);
                }
            }
        }
    }

    protected virtual void SetScrollEnable(bool value)
    {
        // Reads the cached field directly. SetChildScale has already filled it through scrollRect
        // before calling this.
        if(_scrollrect.enabled == value)
            return;

        _scrollrect.enabled = value;
    }

    protected virtual Vector2 GetChildDis()
    {
        int count = GetCountChildActive();
        if(count > 1 && _child_dis.x == float.PositiveInfinity)
            _child_dis = scrollRect.content.GetChild(1).position - scrollRect.content.GetChild(0).position;
        return _child_dis;
    }

    protected virtual void ExtrudeSnapCB()
    {
        if(snap_callbacks != null)
        {
            // Cleared slots are skipped; every other listener receives the final index.
            for (int i = 0; i < snap_callbacks.Count; i++)
                if(snap_callbacks[i] != null)
                    snap_callbacks[i](index);
        }
    }

    public virtual int AddSnapListener(Action<int> callback)
    {
        if(snap_callbacks == null)
            snap_callbacks = new List<Action<int>>();

        snap_callbacks.Add(callback);
        return snap_callbacks.Count;
    }

    public virtual void RemoveSnapListener(int idx)
    {
        // Converts the 1-based handle to a list position. The slot is emptied, not removed, so the
        // other handles stay valid.
        idx --;
        if(idx<0)
            return;
        if(snap_callbacks == null || snap_callbacks.Count == 0)
            return;

        // The list stays the same length, so the handles given out later stay valid.
        snap_callbacks[idx] = null;
    }

    public virtual void RemoveSnapListener()
    {
        if(snap_callbacks == null || snap_callbacks.Count == 0)
            return;

        // After this, new listeners get handles counted from 1 again.
        snap_callbacks.Clear();
        snap_callbacks = null;
    }

    protected virtual int GetCountChildActive()
    {
        int _count = 0;
        int child_count = scrollRect.content.childCount;
        for (int i = 0; i < child_count; i++) 
        {
            // Uses activeSelf, so a child whose own flag is on counts even when a parent is
            // inactive. Callers treat the count as a range of sibling indices.
            if (scrollRect.content.GetChild(i).gameObject.activeSelf)
                _count++;
        }
        return _count;
    }
    #endregion


    /// <summary>
    /// Direction moves one item per drag; Nearst picks the child closest to this object.
    /// </summary>
    public enum SnapType
    {
        /// <summary>
        /// 方向捕捉
        /// </summary>
        Direction,

        /// <summary>
        /// 最近捕捉
        /// </summary>
        Nearst
    }
}
