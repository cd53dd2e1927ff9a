// Stand-in for the Unity engine's UI Image: a sprite drawn with a colour and a fill amount (0..1).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        float fillAmount_ = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return fillAmount_; }
            set { fillAmount_ = Mathf.Clamp01(value); }
        }
    }
}
