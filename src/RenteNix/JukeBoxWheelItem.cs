/*
 * Represents one wheel slot. SetItem stores the slot's win amount, shows it with a sign and
 * colours the top item, and ShowWinEffect spawns a particle effect on the label when the wheel
 * stops on it.
 */
using System;
using UnityEngine;
using Libs;

namespace RenteNix
{
public class JukeBoxWheelItem : MonoBehaviour
{
    public GameObject CFX_EffectPrefab;
    public tk2dTextMesh text;
    public int winAmount;

    private void Start()
    {
        Assert.IsAssigned (CFX_EffectPrefab);
        Assert.IsAssigned (text);
    }

    public void SetItem(int win, bool isMax)
    {
        text.text = Utils.GetNumberWithSign (win);
        // BonusGameJukeBox reads this value for the payout and treats -1 as an extra spin.
        winAmount = win;

        if (isMax)
        {
            Exts.SetColor (text, 16, 103, 0, 1f);
        }
        else
        {
            text.color = new Color (1f, 1f, 1f);
        }
    }

    public void ShowWinEffect(System.Action OnEnd)
    {
        GameObject effect = Instantiate (CFX_EffectPrefab);
        effect.transform.parent = text.transform;
        effect.transform.localPosition = new Vector3 (0, 0, -0.4f);
        effect.transform.rotation = Quaternion.identity;
        // Turned 180 degrees about y after its rotation is reset.
        effect.transform.Rotate (0, 180, 0);

        if (OnEnd != null)
        {
            if (winAmount > 0)
            {
                // A positive win calls OnEnd after the particle start lifetime; a zero or negative
                // amount calls it at once.
                LeanTween.delayedCall (effect.GetComponent<ParticleSystem> ().startLifetime, OnEnd);
            }
            else
            {
                OnEnd ();
            }
        }
    }

    private void OnDestroy()
    {
        CFX_EffectPrefab = null;
    }
}
}
