// Stand-ins of the engine plug-ins that the game uses (TextMesh Pro, I2 Localization, a tooltip package):
// plain components with only the members that the module calls.
using UnityEngine;

namespace TMPro
{
  public enum HorizontalAlignmentOptions { Left, Center }

  public class TMP_Text : MonoBehaviour
  {
    public string text = "";
  }

  public class TextMeshProUGUI : TMP_Text
  {
    public HorizontalAlignmentOptions horizontalAlignment;
  }

  public class TMP_InputField : MonoBehaviour
  {
    public string text = "";
    public bool interactable;
    public void SetTextWithoutNotify(string input) => text = input;
  }
}

namespace I2.Loc
{
  public class Localize : MonoBehaviour { }
}

namespace ModelShark
{
  public class TooltipTrigger : MonoBehaviour { }
}
