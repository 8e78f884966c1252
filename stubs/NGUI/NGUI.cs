// UI kit replacement (small, not NGUI): the widgets, buttons, grid, tweens and helpers that src/ uses.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback m_Callback;
    public EventDelegate(Callback call) { m_Callback = call; }
    public static void Execute(List<EventDelegate> list) { foreach (var d in list.ToList()) d.m_Callback(); }
}

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
    public string spriteName = "";
    public float fillAmount = 1;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1;
}

public class UISlider : MonoBehaviour
{
    float m_Value;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public float value
    {
        get { return m_Value; }
        set { value = Mathf.Clamp01(value); if (m_Value != value) { m_Value = value; EventDelegate.Execute(onChange); } }
    }
}

public class UIToggle : MonoBehaviour
{
    bool m_Value;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public bool value
    {
        get { return m_Value; }
        set { if (m_Value != value) { m_Value = value; EventDelegate.Execute(onChange); } }
    }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Pressed }
    public State state = State.Normal;
}

public class UIButton : UIButtonColor
{
    public bool isEnabled = true;
    public List<EventDelegate> onClick = new List<EventDelegate>();
}

public class UIGrid : MonoBehaviour
{
    /// <summary>Lays the children out in a row, in order.</summary>
    public void Reposition()
    {
        // Children sit one world unit apart along x, unlike NGUI, which places them by cell size
        // and arrangement in local space.
        var children = GetChildList();
        for (int i = 0; i < children.Count; i++) children[i].position = transform.position + new Vector3(i, 0, 0);
    }

    public List<Transform> GetChildList() { return transform.Cast<Transform>().ToList(); }
}

public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// Empty here; NGUI moves the content back to its start.
    /// </summary>
    public void ResetPosition() { }
}

public class UITweener : MonoBehaviour
{
    public float tweenFactor;
    /// <summary>
    /// The direction is ignored and tweenFactor never advances, unlike NGUI, which animates forward
    /// or back.
    /// </summary>
    public void Play(bool forward) { enabled = true; }
    public void ResetToBeginning() { tweenFactor = 0; }
}

public class TweenAlpha : UITweener { }

public static class NGUITools
{
    /// <summary>A copy of the prefab under the parent, named as the prefab.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab);
        go.name = prefab.name;
        go.layer = parent.layer;
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>The children leave the parent at once and are destroyed.</summary>
    public static void DestroyChildren(Transform t)
    {
        foreach (Transform child in t) Object.Destroy(child.gameObject);
    }
}
