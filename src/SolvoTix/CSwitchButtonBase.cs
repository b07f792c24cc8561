/*
 * Cycles an index through componentTextKeys with previous and next buttons, wrapping at both ends.
 * It shows the translated label for the current index and leaves applying the choice to a subclass
 * through RefreshComponent. Awake wires both buttons, and every change goes through
 * UpdateComponent, which normalises the index, updates the text and then calls the subclass hook.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolvoTix
{
  /// <summary>
  /// Component for switching quality for graphicsManager, but can extends for another purposes
  /// </summary>
  public abstract class CSwitchButtonBase : CExtendedMonoBehaviour
  {
    [SerializeField]
    private Button previousButton;

    [SerializeField]
    private Button nextButton;

    [SerializeField]
    [Tooltip("Textové pole, kde se bude vypisovat aktuální kvalita.")]
    private Text currentComponentText;

    [SerializeField]
    [Tooltip("Klíče pro kvality texty v CTranslation.")]
    private string[] componentTextKeys;

    protected int currentComponentIndex;

    private void Awake()
    {
      previousButton.onClick.AddListener(button_PreviousOption);
      nextButton.onClick.AddListener(button_NextOption);
    }

    protected abstract void RefreshComponent();

    public void button_PreviousOption()
    {
      UpdateComponent(currentComponentIndex - 1);
    }

    public void button_NextOption()
    {
      UpdateComponent(currentComponentIndex + 1);
    }

    public void UpdateComponent(int pComponentIndex)
    {
      int componentTextKeysCount = componentTextKeys.Length;
      // The double modulo also wraps negative values: with 3 keys, -1 gives ((-1 % 3) + 3) % 3 =
      // 2, and 3 gives 0. An empty key array makes this an integer division by zero.
      int actualIndex = ((pComponentIndex % componentTextKeysCount) + componentTextKeysCount) % componentTextKeysCount;
      currentComponentIndex = actualIndex;

      RefreshComponentText();
      // The label is updated before the subclass applies the new index.
      RefreshComponent();
    }

    public void RefreshComponentText()
    {
      currentComponentText.text = CSingleton<CTranslation>.Instance.GetText(componentTextKeys[currentComponentIndex]);
    }
  }
}
