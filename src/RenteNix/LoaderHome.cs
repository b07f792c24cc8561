/*
 * Follows the same sequence as the game loader, but for the home scene. It waits and purges unused
 * assets, sets the home scene mode, loads "home" additively and waits until an object tagged
 * homeController exists. Then it notifies the loading screen and destroys the temporary camera and
 * this loader.
 */
using UnityEngine;
using System.Collections;

namespace RenteNix
{
public class LoaderHome : MonoBehaviour
{
    public GameObject sceneCamera;

    void OnLevelWasLoaded(int level)
    {
        StartCoroutine(LoadHome());
    }

    private IEnumerator LoadHome()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(.1f);
        yield return Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(.1f);

        GameManagerStatics.sceneMode = SceneMode.home;
        Application.LoadLevelAdditive("home");

        // Only checks that the tagged object exists; unlike the game path, nothing is prepared
        // here.
        while (true)
        {
            yield return new WaitForFixedUpdate();
            GameObject gmo = GameObject.FindGameObjectWithTag("homeController");

            if (gmo != null)
            {
                gmo = null;
                break;
            }
        }

        // ------
        yield return new WaitForEndOfFrame();
        GameObject lgo = GameObject.FindWithTag("loading");

        if (lgo)
        {
            LoadingController loading = lgo.GetComponent<LoadingController>();
            if (loading)
            {
                loading.LevelWasLoaded("home");
                loading = null;
            }
            lgo = null;
        }

        Destroy(sceneCamera);
        Destroy(gameObject);
        sceneCamera = null;
    }
}
}
