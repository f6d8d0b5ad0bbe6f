using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Blizzard.UI
{
  /// <summary>
  /// Invokes OnTextChanged with its object's text on its first frame and whenever that text changes.
  /// </summary>
  public class TextChangeListener : MonoBehaviour
  {
    public UnityEvent<string> OnTextChanged = new UnityEvent<string>();
    private string lastText;

    private void Start()
    {
      lastText = GetComponent<TMP_Text>().text;
      OnTextChanged.Invoke(lastText);
    }

    private void Update()
    {
      string text = GetComponent<TMP_Text>().text;
      if (text != lastText)
      {
        lastText = text;
        OnTextChanged.Invoke(text);
      }
    }
  }
}
