/*
 * Fits a canvas to the screen once, on Awake, against a target resolution that defaults to
 * 1334x750 when left at zero. It finds or adds a CanvasScaler and an AspectRatioFitter on this
 * object. On a screen wider than the target ratio it matches height; otherwise it matches width.
 * Screen size changes after Awake are not applied again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAdapter : MonoBehaviour 
{
    public Vector2 target_resolution;

    protected CanvasScaler _canvas_scaler = null;
    protected AspectRatioFitter _aspect_ratio_fitter = null;
    protected float _target_screen_ratio;

    protected GameObject _myGameObj;

    private void Awake() 
    {
        _myGameObj = this.gameObject;
        Initial_Variable();
        Initial_Component();
        Set_Adapt();
    }

    protected virtual void Initial_Variable()
    {
        if(target_resolution.Equals(Vector2.zero))
            target_resolution = new Vector2(1334,750);
        // For 1334x750 this gives about 1.779.
        _target_screen_ratio = target_resolution.x / target_resolution.y;
    }

    protected virtual void Initial_Component()
    {
        if(_canvas_scaler == null)
        {
            _canvas_scaler = _myGameObj.GetComponent<CanvasScaler>();
            if(_canvas_scaler == null)
                _canvas_scaler = _myGameObj.AddComponent<CanvasScaler>();
        }

        if(_aspect_ratio_fitter == null)
        {
            _aspect_ratio_fitter = _myGameObj.GetComponent<AspectRatioFitter>();
            if(_aspect_ratio_fitter == null)
                _aspect_ratio_fitter = _myGameObj.AddComponent<AspectRatioFitter>();
        }
    }

    protected virtual void Set_Adapt()
    {
        // 1.0f forces float division; 2436x1125 gives about 2.165, which is wider than the target.
        float screen_ratio = 1.0f * Screen.width / Screen.height;
        
        bool _status = screen_ratio > _target_screen_ratio;

        if(_canvas_scaler != null)
        {
            _canvas_scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            _canvas_scaler.referenceResolution = target_resolution;
            _canvas_scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // 1 matches height, for screens wider than the target, and 0 matches width.
            _canvas_scaler.matchWidthOrHeight = _status ? 1 : 0;
        }
        
        if(_aspect_ratio_fitter != null)
        {
            _aspect_ratio_fitter.aspectRatio = _target_screen_ratio;
            // On wider screens height drives width, which keeps the target ratio and leaves side
            // margins.
            _aspect_ratio_fitter.aspectMode = _status ? AspectRatioFitter.AspectMode.HeightControlsWidth : AspectRatioFitter.AspectMode.WidthControlsHeight;
        }
    }
}
