/*
 * Keeps one bookmark object visible at a time: SetBookmark hides every object in bookmarkObjects,
 * then shows the chosen one and records its index in activeBookmark.
 */
using UnityEngine;

namespace SolvoTix
{
  /// <summary>
  /// Zobrazi vzdy jen jeden z objektu zalozek.
  /// </summary>
  public class CBookmarks : MonoBehaviour
  {
    [SerializeField] private GameObject[] bookmarkObjects;

    public int activeBookmark { get; private set; }

    private void OnEnable()
    {
    }

    public void SetBookmark(int pBookmarkIndex)
    {
      foreach (GameObject bookmark in bookmarkObjects)
        bookmark.SetActive(false);

      // pBookmarkIndex must be a valid index into bookmarkObjects; otherwise this throws after
      // every object has already been hidden.
      bookmarkObjects[pBookmarkIndex].SetActive(true);
      activeBookmark = pBookmarkIndex;
    }
  }
}
