/*
 * Checks UI components by building them in code and stepping fixed engine frames through
 * TestGame.Frame, without starting the game. The Scroll and Tween helpers create their objects
 * inactive, configure them, then activate them, so the components first run with the test's setup
 * already in place. Scroll tests trace world positions from a root at x=100 and items 200 apart;
 * Drag feeds begin and end pointer events and then waits for the snap to finish.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Sets mType in the constructor, before any Unity callback, so the base class runs in Nearst mode
/// from its first frame.
/// </summary>
public class NearestSnap : ScrollSnap
{
    public NearestSnap() { mType = SnapType.Nearst; }
}

public class UiTests
{
    static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1);

    // A horizontal scroll view at x=100 whose content holds items 200 apart, run until Initial.
    static T Scroll<T>(int count) where T : ScrollSnap
    {
        GameObject root = new GameObject("Scroll", typeof(RectTransform));
        // Kept inactive until the content and items are attached at the end of the method, so the
        // snap does not start against an empty view.
        root.SetActive(false);
        // This x is where a snapped item is expected to land, as the tests check with position.x
        // == 100.
        root.transform.position = new Vector3(100, 0, 0);
        T snap = root.AddComponent<T>();
        GameObject content = new GameObject("Content", typeof(RectTransform));
        content.transform.SetParent(root.transform);
        content.transform.localPosition = Vector3.zero;
        ((RectTransform)content.transform).sizeDelta = new Vector2(200 * count, 100);
        snap.scrollRect.content = (RectTransform)content.transform;
        snap.scrollRect.vertical = false;
        for (int i = 0; i < count; i++)
        {
            GameObject item = new GameObject("Item" + i, typeof(RectTransform));
            item.transform.SetParent(content.transform);
            // Items sit at local x 0, 200, 400; with content at local 0 under the root, their
            // world x is 100, 300, 500.
            item.transform.localPosition = new Vector3(200 * i, 0, 0);
        }
        root.SetActive(true);
        TestGame.Frame(2);
        return snap;
    }

    static void Drag(ScrollSnap snap, float dx)
    {
        // Only the horizontal distance between the two pointer positions differs between drags;
        // its sign and size are what the snap sees.
        snap.OnBeginDrag(new PointerEventData { position = new Vector2(0, 0) });
        snap.OnEndDrag(new PointerEventData { position = new Vector2(dx, 0) });
        // 12 frames at 1/30 s gives the snap 0.4 s to settle before the caller asserts.
        TestGame.Frame(12);
    }

    [Fact]
    public void ScrollSnapStepsByDragDirectionAndTellsItsListeners()
    {
        ScrollSnap snap = Scroll<ScrollSnap>(3);
        List<int> snapped = new List<int>();
        snap.AddSnapListener(snapped.Add);
        Assert.Equal(0, snap.index);
        // Reaching Initial does not notify listeners.
        Assert.Empty(snapped);

        // A 50-pixel drag left moves from item 0 to item 1: item 1 lands at world x 100 at full
        // scale, while the neighbour shrinks to 0.8.
        Drag(snap, -50);
        Assert.Equal(100, snap.scrollRect.content.GetChild(1).position.x, 3);
        Assert.Equal(1f, snap.scrollRect.content.GetChild(1).localScale.x, 3);
        Assert.Equal(0.8f, snap.scrollRect.content.GetChild(0).localScale.x, 3);
        Drag(snap, 5);
        Drag(snap, -5);
        Assert.Equal(2, snap.index);
        Drag(snap, 50);
        // Listeners hear one index per drag in order: 1 after the first drag, 2 after each 5-pixel
        // drag, then 1 after the 50-pixel drag right.
        Assert.Equal(new[] { 1, 2, 2, 1 }, snapped);
    }

    [Fact]
    public void NearestSnapPicksTheClosestChildAndListenersCanBeRemoved()
    {
        ScrollSnap snap = Scroll<NearestSnap>(3);
        List<string> heard = new List<string>();
        int first = snap.AddSnapListener(i => heard.Add("first " + i));
        int second = snap.AddSnapListener(i => heard.Add("second " + i));
        snap.AddSnapListener(i => heard.Add("third " + i));
        // Places items at world x -280, -80, 120; item 2 is 20 from the root's x 100 and item 1 is
        // 180 away, so nearest mode picks item 2 whatever the drag direction.
        snap.scrollRect.content.position = new Vector3(-280, 0, 0);
        snap.RemoveSnapListener(first);
        snap.RemoveSnapListener(second);
        Drag(snap, -50);
        // The call without an argument removes the remaining listener, so the second drag adds
        // nothing to heard.
        snap.RemoveSnapListener();
        Drag(snap, 50);

        Assert.Equal(new[] { "third 2" }, heard);
        Assert.Equal(100, snap.scrollRect.content.GetChild(2).position.x, 3);
    }

    [Fact]
    public void ASingleChildDisablesScrollingAndStaysFullSize()
    {
        ScrollSnap snap = Scroll<ScrollSnap>(1);
        // The shrink is undone on the next frame: a single child is held at scale 1 and scrolling
        // is switched off.
        snap.scrollRect.content.GetChild(0).localScale = Vector3.one * 0.5f;
        TestGame.Frame();

        Assert.False(snap.scrollRect.enabled);
        Assert.Equal(1f, snap.scrollRect.content.GetChild(0).localScale.x);
    }

    [Fact]
    public void SpriteMapSetsSpritesByName()
    {
        GameObject go = new GameObject("Icon");
        Image image = go.AddComponent<Image>();
        SpriteMap map = go.AddComponent<SpriteMap>();
        map.Sprites = new[] { new Sprite { name = "gold" }, new Sprite { name = "gem" } };

        Assert.True(map.SetSpriteByID("gem"));
        Assert.Same(map.Sprites[1], image.sprite);
        // An unknown name returns false and keeps the current sprite.
        Assert.False(map.SetSpriteByID("coal"));
        Assert.Same(map.Sprites[1], image.sprite);
        Assert.Same(map.Sprites[0], map.GetSpriteByName("gold"));
        // A null name counts as success and clears the image's sprite.
        Assert.True(map.SetSpriteByID(null));
        Assert.Null(image.sprite);
    }

    static TweenExtend Tween(TransitionType type, System.Action<TweenExtend> setUp)
    {
        GameObject go = new GameObject("Button", typeof(RectTransform), typeof(Image));
        go.SetActive(false);
        TweenExtend tween = go.AddComponent<TweenExtend>();
        tween.PressTransitionType = type;
        // Runs while the object is inactive, so the settings are in place before TweenExtend is
        // enabled.
        setUp(tween);
        go.SetActive(true);
        return tween;
    }

    [Fact]
    public void TweenExtendScalesOnPressesUnlessItAutoScales()
    {
        TweenExtend click = Tween(TransitionType.Click, t => { });
        TweenExtend auto = Tween(TransitionType.Click, t => t.AutoScale = true);
        click.OnPointerDown(null);
        auto.OnPointerDown(null);
        TestGame.Frame(10);
        Assert.Equal((0.8f, 0.8f), (click.transform.localScale.x, auto.transform.localScale.x));

        // After release a plain Click tween returns to scale 1, while the AutoScale one stays at
        // the pressed 0.8.
        click.OnPointerUp(null);
        auto.OnPointerUp(null);
        TestGame.Frame(10);
        Assert.Equal((1f, 0.8f), (click.transform.localScale.x, auto.transform.localScale.x));
    }

    [Fact]
    public void TweenExtendTintsAndMovesItsTarget()
    {
        GameObject target = new GameObject("Target", typeof(RectTransform), typeof(Image));
        // The child Label has its own Image, and the asserts expect the tint on it as well as on
        // the target.
        new GameObject("Label", typeof(Image)).transform.SetParent(target.transform);
        Tween(TransitionType.Color, t => { t.TargetObj = target; t.BeginCol = Red; t.EndCol = Blue; t.ColLoop = true; });
        TweenExtend move = Tween(TransitionType.AnchorPos, t => t.EndAnchorPos = new Vector2(100, 50));
        TestGame.Frame(15);

        Assert.All(target.transform.GetComponentsInChildren<Image>(), i => Assert.Equal(1f, i.color.b, 3));
        Assert.Equal(new Vector2(100, 50), ((RectTransform)move.transform).anchoredPosition);
        // After another 0.5 s the looping colour tween has gone back towards Red, so red is 1 on
        // every image.
        TestGame.Frame(15);
        Assert.All(target.transform.GetComponentsInChildren<Image>(), i => Assert.Equal(1f, i.color.r, 3));
    }

    [Fact]
    public void UIAdapterMatchesHeightOnWideScreensAndWidthOnNarrowOnes()
    {
        // Screen is set before each AddComponent because the adapter reads the size when it is
        // added; 2436/1125 is about 2.17, wider than the 1334x750 reference at about 1.78.
        Screen.width = 2436;
        Screen.height = 1125;
        GameObject wide = new GameObject("Canvas");
        wide.AddComponent<UIAdapter>();
        // 1024/768 is about 1.33, narrower than the reference, so this canvas should match width.
        Screen.width = 1024;
        Screen.height = 768;
        GameObject narrow = new GameObject("Canvas");
        narrow.AddComponent<UIAdapter>();

        Assert.Equal((1f, AspectRatioFitter.AspectMode.HeightControlsWidth), (wide.GetComponent<CanvasScaler>().matchWidthOrHeight, wide.GetComponent<AspectRatioFitter>().aspectMode));
        Assert.Equal((0f, AspectRatioFitter.AspectMode.WidthControlsHeight), (narrow.GetComponent<CanvasScaler>().matchWidthOrHeight, narrow.GetComponent<AspectRatioFitter>().aspectMode));
        Assert.Equal(new Vector2(1334, 750), narrow.GetComponent<CanvasScaler>().referenceResolution);
    }

    [Fact]
    public void FastShadowSetsUpTheProjectorOnlyWithATexture()
    {
        GameObject caster = new GameObject("Shadow");
        RenderTexture target = new RenderTexture();
        caster.AddComponent<Camera>().targetTexture = target;
        FastShadow.FastShadow shadow = caster.AddComponent<FastShadow.FastShadow>();
        shadow.Size = 5;
        shadow.ShadowColor = Red;
        // Only layer 8 is projected onto: the projector ignores every other layer, giving
        // ignoreLayers ~(1 << 8).
        shadow.ProjectorLayerMask = 1 << 8;
        caster.GetComponent<Projector>().material = new Material();
        GameObject bare = new GameObject("NoTexture");
        FastShadow.FastShadow untextured = bare.AddComponent<FastShadow.FastShadow>();
        TestGame.Frame();
        shadow.SetPara();
        untextured.SetPara();

        // The textured shadow disables itself after setting up its projector and camera.
        Assert.False(shadow.enabled);
        Projector projector = caster.GetComponent<Projector>();
        Assert.Equal((5f, ~(1 << 8)), (projector.orthographicSize, projector.ignoreLayers));
        Assert.Equal(Red, projector.material.GetColor("_Color"));
        Assert.Same(target, projector.material.GetTexture("_MainTex"));
        Assert.Equal(TextureWrapMode.Clamp, target.wrapMode);
        Assert.Equal(5f, caster.GetComponent<Camera>().orthographicSize);
        // With no camera texture SetPara leaves the projector unset, so its size stays at the
        // default 0.
        Assert.Equal(0f, bare.GetComponent<Projector>().orthographicSize);
    }
}
