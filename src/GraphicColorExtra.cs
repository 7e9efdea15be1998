/*
 * Wraps one UI Graphic so that its color, visibility, text, font size and sprite can all be set
 * through this component, and keeps the Graphic's enabled flag matched to this component's own.
 * Visibility works through color: hiding paints the graphic clear while _color keeps the last
 * color set, and showing it restores that color. Text and font size reach the graphic only when it
 * is a Text, and sprite only when it is an Image. Start registers the component with GameManager
 * and hands UpdateFast to MethodManager, which copies this component's enabled flag to the
 * graphic; OnDestroy removes UpdateFast again.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicColorExtra : MonoBehaviour {

    public Graphic graphic;
    private bool _visible = false;
    private Color _color;
    private Image cImage;
    private Text cText;
    private int _fontSize;
    private Sprite _sprite;
    private string _text;
    private bool setText;
    private bool setImage;

    void Awake()
    {
        // graphic must be assigned before Awake; its starting color becomes the color that showing
        // the graphic restores.
        _color = graphic.color;
        _visible = true;
        CheckText();
        CheckImage();
    }

    void CheckText()
    {
        Text textGraphic = graphic as Text;
        if(textGraphic)
        {
            cText = textGraphic;
            _fontSize = cText.fontSize;
        }
        // Set even when the graphic is not a Text, so the cast is tried only once; the property
        // accessors call CheckText themselves if they run before Awake.
        setText = true;
    }

    void CheckImage()
    {
        Image imageGraphic = graphic as Image;
        if (imageGraphic)
        {
            cImage = imageGraphic;
        }
        setImage = true;
    }

    public RectTransform rectTransform
    {
        get
        {
            return graphic.rectTransform;
        }
    }

    public bool raycastTarget
    {
        get
        {
            return graphic.raycastTarget;
        }
        set
        {
            if(graphic)
            {
                graphic.raycastTarget = value;
            }
        }
    }

    void OnEnable()
    {
        graphic.enabled = true;
    }

    void OnDisable()
    {
        graphic.enabled = false;
    }

    void Start()
    {
        GameManager.Instance.AddGraphicColorExtraItem(this);
        MethodManager.singleton.AddMethod(UpdateFast);

        // After these two checks both flags agree: if either this component or the graphic starts
        // off, both end up off.
        if(!enabled)
        {
            graphic.enabled = false;
        }

        if(!graphic.enabled)
        {
            enabled = false;
        }
    }

    void OnDestroy()
    {
        if (MethodManager.singleton && MethodManager.singleton.methods.Contains(UpdateFast))
        {
            MethodManager.singleton.RemoveMethod(UpdateFast);
        }
    }

    public Sprite sprite
    {
        get
        {
            return _sprite;
        }
        set
        {
            _sprite = value;
            if(cImage)
            {
                cImage.sprite = value;
            }
        }
    }

    public int fontSize
    {
        get
        {
            if(!setText)
            {
                CheckText();
            }

            return _fontSize;
        }
        set
        {
            _fontSize = value;

            if (!setText)
            {
                CheckText();
            }

            if (cText)
            {
                cText.fontSize = value;
            }
        }
    }

    public string text
    {
        get
        {
            // Returns only what was last set through this property, which is null until the setter
            // runs; it does not read the Text's own content.
            return _text;
        }
        set
        {
            _text = value;

            if (!setText)
            {
                CheckText();
            }

            if (cText)
            {
                cText.text = value;
            }
        }
    }

    public bool visible
    {
        get
        {
            return _visible;
        }
        set
        {
            // The graphic is repainted only when visibility actually changes, so repeated sets
            // with the same value do nothing.
            if(_visible != value && graphic)
            {
                if(value)
                {
                    graphic.color = _color;
                }
                else
                {
                    graphic.color = Color.clear;
                }
            }
            _visible = value;
        }
    }

    public Color color
    {
        get
        {
            return _color;
        }

        set
        {
            _color = value;
            // While hidden, the new color is only stored and is applied the next time visible is
            // set to true.
            if(_visible)
            {
                graphic.color = value;
            }
        }
    }

    void UpdateFast()
    {
        if(graphic.enabled != enabled)
        {
            graphic.enabled = enabled;
        }
    }
}
