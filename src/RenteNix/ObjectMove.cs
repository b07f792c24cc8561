/*
 * Moves the object endlessly back and forth between its starting local position and a fixed target
 * with LeanTween, optionally snapping it to a set start position first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenteNix
{
    public class ObjectMove : MonoBehaviourGM
    {
        [SerializeField] Vector2 startPosition = Vector2.zero;
        [SerializeField] Vector2 moveDirection = Vector2.zero;
        [SerializeField] float time = 0;
        [SerializeField] LeanTweenType leanTweenType;
        Action<float> finalAction = null;

        #region expresions
        Dictionary<string, Action> expresions = new Dictionary<string, Action>();
        #endregion

        void Awake()
        {
            // An exact zero start position is treated as unset, and the scene position is kept.
            if (startPosition != Vector2.zero)
            {
                transform.localPosition = startPosition;
            }
        }

        void Start()
        {
            // moveDirection is the target local position (z becomes 0), not an offset; a loop
            // count of -1 repeats the ping-pong forever.
            LeanTween.moveLocal(gameObject, moveDirection, time).setEase(leanTweenType).setLoopPingPong(-1);
        }

        private void Update()
        {

        }

    }
}
