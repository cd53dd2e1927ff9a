// Stand-in for the Unity engine's UI Text: a string drawn with a colour.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        string text_ = "";

        public virtual string text
        {
            get { return text_; }
            set { text_ = value ?? ""; }
        }
    }
}
