using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a Text showing the localized string of its key, also after the language changes. The key
/// can be set in the inspector or by SetKey; replace strings fill the {1}..{3} placeholders.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizedLabel : MonoBehaviour
{
    public string key;

    private string[] _replace;

    private void OnEnable()
    {
        LocalizationManager.LanguageChanged += Refresh;
        Refresh();
    }

    private void OnDisable()
    {
        LocalizationManager.LanguageChanged -= Refresh;
    }

    public void SetKey(string key, string[] replace = null)
    {
        this.key = key;
        _replace = replace;
        Refresh();
    }

    private void Refresh()
    {
        if (string.IsNullOrEmpty(key))
            return;

        LocalizationManager localization = SingletonBase<LocalizationManager>.Instance;
        Text text = GetComponent<Text>();
        text.text = _replace != null ? localization.GetFormattedString(key, _replace) : localization.GetString(key);
        text.font = localization.GetCurrentFontFamily();
    }
}
