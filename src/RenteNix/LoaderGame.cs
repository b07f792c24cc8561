/*
 * Switches into the game scene once this loader's own level has loaded. It waits for the frame to
 * end, pauses briefly, purges unused assets and pauses again. It then sets the scene mode, loads
 * "game" additively and waits for the tagged machine to appear and finish its own preparation.
 * Finally it tells the loading screen and destroys the temporary camera and itself.
 */
using UnityEngine;
using System.Collections;

namespace RenteNix
{
public class LoaderGame : MonoBehaviour
{
    public GameObject sceneCamera;

    void OnLevelWasLoaded(int level)
    {
        StartCoroutine(LoadGame());
    }

    private IEnumerator LoadGame()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(.1f);
        yield return Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(.1f);

        GameManagerStatics.sceneMode = SceneMode.game;
        Application.LoadLevelAdditive("game");

        Machine machine = null;
        
        // Polls once per fixed step with no time limit, because the additive load completes in a
        // later frame.
        while(true)
        {
            yield return new WaitForFixedUpdate();
            GameObject gmo = GameObject.FindGameObjectWithTag("machine");

            if (gmo != null)
            {
                machine = gmo.GetComponent<Machine>();
                gmo = null;
                break;
            }
        }

        yield return StartCoroutine(machine.PrepareMachine());
        machine = null;
        
        // ------
        yield return new WaitForEndOfFrame();
        GameObject lgo = GameObject.FindWithTag("loading");

        if (lgo)
        {
            LoadingController loading = lgo.GetComponent<LoadingController>();
            if (loading)
            {
                loading.LevelWasLoaded("game");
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
