/*
 * Plays a UI effect when CallParticleEffect is called. It can start a ParticleSystem after a
 * delay, fast-forwarded, and it can fly pooled Image copies from one Transform to another with
 * LeanTween. Each particleTypes entry describes one pooled image type with its own pool; Awake
 * creates the pools, and Start fills them when tween particles are enabled. Each call starts one
 * delayed coroutine per type, which tops up the pool to localPoolSize idle copies and then lets
 * Straight launch them. The tween completion callback hides each copy and frees it for reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace SolvoTix
{
  public class CUIEffects : CExtendedMonoBehaviour
  {
    [Header("1. Particle system")]
    [Space(10)]
    [SerializeField]
    [Tooltip("Nepovinne! Play particle system - if it is true it will be played - implicit false")]
    private bool playParticleSystem = false;

    [SerializeField]
    [Tooltip("Nepovinne! Particle system reference")]
    private ParticleSystem particleSystemEffect = null;

    [Space(10)]
    [SerializeField]
    [Tooltip("Nepovinne! Play particle system - with delay")]
    private float delayParticleSystem = 0;

    [Header("2. Tween Particles")]
    [SerializeField]
    [Tooltip("Nepovinne! Play tween effect - if it is true it will be played - implicit false")]
    private bool playTweenParticles = false;

    /// <summary>
    /// Inspector settings for one pooled image type, read by the outer class only through its
    /// getters.
    /// </summary>
    [Serializable]
    private class ParticleType
    {
      [SerializeField]
      [Tooltip("Povinné! One of objects to pool ")]
      private Image sourceImageToPool = null;

      /// <summary>
      /// Number of copies launched per call; the pool is topped up to this many idle copies before
      /// each launch.
      /// </summary>
      [Space(10)]
      [SerializeField]
      [Tooltip("Povinné! Size of pool for this particle ")]
      private int localPoolSize = 0;

      [Space(10)]
      [SerializeField]
      [Tooltip("Povinné! Beginning position ")]
      private Transform fromPosition = null;

      [Space(10)]
      [SerializeField]
      [Tooltip("Povinné! End position ")]
      private Transform toPosition = null;

      /// <summary>
      /// Parent under which every pooled copy of this type is instantiated.
      /// </summary>
      [Space(10)]
      [SerializeField]
      [Tooltip("Povinné! Holder")]
      private GameObject particlesHolder = null;

      [Space(10)]
      [SerializeField]
      [Tooltip("Povinné! - implicit -> Effect.none")]
      private Effect tweenEffect = Effect.none;

      [Space(10)]
      [SerializeField]
      [Tooltip("Nepovinne! Play tween particle type - with delay")]
      private float delayTweenParticleType = 0;

      [Space(10)]
      [SerializeField]
      [Tooltip("Povinné! Beginning position offset")]
      private Vector3 beginningOffset = Vector3.zero;

      [Space(10)]
      [SerializeField]
      [Tooltip("Povinné! End position offset")]
      private Vector3 destinationOffset = Vector3.zero;

      [Space(10)]
      [SerializeField]
      [Tooltip("Povinné! Time of tween - implicit -> 1f")]
      private float tweenTime = 1;

      public Image GetSourceImageToPool { get { return sourceImageToPool; } }
      public int GetLocalPoolSize { get { return localPoolSize; } }
      public Transform GetFromPosition { get { return fromPosition; } }
      public Vector3 GetBeginningOffset { get { return beginningOffset; } }
      public Transform GetToPosition { get { return toPosition; } }
      public Vector3 GetDestinationOffset { get { return destinationOffset; } }
      public GameObject GetParticlesHolder { get { return particlesHolder; } }
      public Effect GetTweenEffect { get { return tweenEffect; } }
      public float GetTweenTime { get { return tweenTime; } }
      public float GetDelayTweenParticleType { get { return delayTweenParticleType; } }
    }

    private enum Effect
    {
      none,
      tweenStraight,
      tweenExplosionThanStraight
    }

    [SerializeField]
    private ParticleType[] particleTypes = null;
    /// <summary>
    /// One pool per particleTypes entry, at the same index.
    /// </summary>
    private List<Particle>[] listForEachParticleType;

    /// <summary>
    /// One pooled copy together with its route; Tweening marks it as in flight, so it is skipped
    /// when idle copies are counted or picked.
    /// </summary>
    private class Particle
    {
      private readonly GameObject objectToPool;
      private readonly Transform fromPosition;
      private readonly Transform toPosition;
      private readonly Vector3 beginningOffset;
      private readonly Vector3 destinationOffset;

      private bool tweening;
      private Transform particleTransform;

      public Particle(GameObject objectToPool, Transform fromPosition, Vector3 beginningOffset, Transform toPosition, Vector3 destinationOffset)
      {
        this.objectToPool = objectToPool;
        this.fromPosition = fromPosition;
        this.toPosition = toPosition;
        this.beginningOffset = beginningOffset;
        this.destinationOffset = destinationOffset;

        particleTransform = this.objectToPool.transform;
      }

      public Transform ParticleTransform
      {
        get { return particleTransform; }
        set { particleTransform = value; }
      }

      public bool Tweening
      {
        get { return tweening; }
        set { tweening = value; }
      }

      public GameObject ObjectToPool { get { return objectToPool; } }
      public Transform FromPosition { get { return fromPosition; } }
      public Transform ToPosition { get { return toPosition; } }
      public Vector3 BeginningOffset { get { return beginningOffset; } }
      public Vector3 DestinationOffset { get { return destinationOffset; } }
    }

    /// <summary>
    /// Seconds by which the particle system is fast-forwarded before it plays.
    /// </summary>
    [SerializeField]
    [Tooltip("Nepovinne! Time of particle simulation")]
    private float particleSimulationTime = 1;

    private void Awake()
    {
      // Pools are created for every type even when tween particles are off, so pool indexes match
      // particleTypes.
      listForEachParticleType = new List<Particle>[particleTypes.Length];

      for (int i = 0; i < listForEachParticleType.Length; i++)
      {
        listForEachParticleType[i] = new List<Particle>();
      }

      // The reference is required only when the particle system is enabled.
      if (playParticleSystem)
        CAssert.IsAssigned(particleSystemEffect);
    }

    private void Start()
    {
      // Pre-fills each pool with localPoolSize inactive copies.
      if (playTweenParticles)
        Init();
    }

    private void OnDisable()
    {
      if (particleSystemEffect != null)
      {
        // The system is hidden on disable, which is why PlayParticleSystemWithDelay activates it
        // again.
        particleSystemEffect.gameObject.SetActive(false);
      }
    }

    public void CallParticleEffect()
    {
      if (playParticleSystem)
        PlayParticleSimulation();

      if (playTweenParticles)
        PlayTweenParticles();
    }

    private void PlayTweenParticles()
    {
      for (int cParticleIndex = 0; cParticleIndex < particleTypes.Length; cParticleIndex++)
      {
        // Each type waits for its own delay, so different types can start at different times.
        StartCoroutine(PlayTweenParticlesWithDelay(particleTypes[cParticleIndex].GetDelayTweenParticleType, cParticleIndex));
      }
    }

    private System.Collections.IEnumerator PlayTweenParticlesWithDelay(float time, int index)
    {
      yield return new WaitForSeconds(time);

      // Makes sure enough idle copies exist before Straight picks them, even while earlier copies
      // are still in flight.
      IncreasePoolIfNeeded(index, particleTypes[index].GetLocalPoolSize);

      switch (particleTypes[index].GetTweenEffect)
      {
        // none launches nothing, although the pool has still been topped up.
        case Effect.none:
          break;
        case Effect.tweenStraight:
          Straight(false, index, particleTypes[index].GetTweenTime, particleTypes[index].GetLocalPoolSize);
          break;
        case Effect.tweenExplosionThanStraight:
          Straight(true, index, particleTypes[index].GetTweenTime, particleTypes[index].GetLocalPoolSize);
          break;
      }
    }

    /// <summary>
    /// Counts idle copies up to localPoolSize and instantiates the shortfall; for example, a pool
    /// of 5 with 3 in flight and localPoolSize 4 has 2 idle copies, so 2 more are created.
    /// </summary>
    private void IncreasePoolIfNeeded(int particleTypeIndex, int localPoolSize)
    {
      int howManyNonTweeningPoolItems = 0;
      foreach (Particle particle in listForEachParticleType[particleTypeIndex])
      {
        if (particle.Tweening)
          continue;

        if (howManyNonTweeningPoolItems >= localPoolSize)
          break;

        ++howManyNonTweeningPoolItems;
      }

      int difference = localPoolSize - howManyNonTweeningPoolItems;

      // A zero or negative localPoolSize leads to no new copies.
      if (difference <= 0)
        return;

      if (difference > 0)
      {
        ParticleType tmpParticles = particleTypes[particleTypeIndex];
        InstantiateParticlesOfType(tmpParticles, difference, particleTypeIndex);
      }
    }

    private void Init()
    {
      for (int cTypeIndex = 0; cTypeIndex < particleTypes.Length; cTypeIndex++)
      {
        ParticleType tmpType = particleTypes[cTypeIndex];
        InstantiateParticlesOfType(tmpType, tmpType.GetLocalPoolSize, cTypeIndex);
      }
    }

    private void InstantiateParticlesOfType(ParticleType tmpType, int poolSize, int particleTypeIndex)
    {
      for (int cCountIndex = 0; cCountIndex < poolSize; cCountIndex++)
      {
        // Copies start inactive and are shown only when launched.
        GameObject tmpGameObject = Instantiate(tmpType.GetSourceImageToPool.gameObject, tmpType.GetParticlesHolder.transform);
        tmpGameObject.SetActive(false);
        Particle tmpParticle = new Particle(tmpGameObject, tmpType.GetFromPosition, tmpType.GetBeginningOffset, tmpType.GetToPosition, tmpType.GetDestinationOffset);
        listForEachParticleType[particleTypeIndex].Add(tmpParticle);
      }
    }

    /// <summary>
    /// Launches up to localPoolSize idle copies of one type, each from FromPosition plus
    /// BeginningOffset. With explosion, a copy first grows from 0.1 to 0.7 and scatters by up to
    /// 100 units on x and y over half its jittered time. Every copy then shrinks to 0.1 while
    /// moving to ToPosition plus DestinationOffset.
    /// </summary>
    private void Straight(bool explosion, int particleTypeIndex, float tweenTime , int localPoolSize)
    {
      int howManyNonTweeningPoolItems = 0;
      foreach (Particle pt in listForEachParticleType[particleTypeIndex])
      {
        if (pt.Tweening)
          continue;

        if (howManyNonTweeningPoolItems >= localPoolSize)
          break;

        ++howManyNonTweeningPoolItems;
        // Marked busy at once, so a later launch skips this copy until its tween completes.
        pt.Tweening = true;
        pt.ParticleTransform.position = pt.FromPosition.position + pt.BeginningOffset;
        // The start position is kept so that the completion callback can put the copy back.
        Vector3 tmpPosition = pt.ParticleTransform.position;

        if (explosion)
          pt.ParticleTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        else
          pt.ParticleTransform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

        pt.ObjectToPool.SetActive(true);

        // The duration is jittered by up to a fifth, so a tweenTime of 1 gives 0.8 to 1.2 seconds.
        float time = tweenTime + GetRandom(-(tweenTime / 5), (tweenTime / 5));
        float inTime = time / 2;

        if (explosion)
        {
          LeanTween.scale(pt.ObjectToPool, new Vector3(0.7f, 0.7f, 0.7f), inTime);
          LeanTween.move(pt.ObjectToPool, new Vector3(pt.ParticleTransform.position.x + GetRandom(-100f, 100f), pt.ParticleTransform.position.y + GetRandom(-100f, 100f), pt.ParticleTransform.position.z), inTime).
            setEase(LeanTweenType.easeInOutQuad);
        }
        else
        {
          // Without the scatter phase, the final tweens start with no delay.
          inTime = 0;
        }

        // The final phase waits 1.2 times the scatter time, for example time 1 gives inTime 0.5
        // and a delay of 0.6; the move lasts 10% longer than the shrink.
        LeanTween.scale(pt.ObjectToPool, new Vector3(0.1f, 0.1f, 0.1f), time).setDelay(inTime * 1.2f).setEase(LeanTweenType.easeInCirc);
        LeanTween.move(pt.ObjectToPool, pt.ToPosition.position + pt.DestinationOffset, time * 1.1f).setEase(LeanTweenType.easeInOutQuad).setDelay(inTime * 1.2f).setOnComplete(() =>
        {
          // On arrival the copy is hidden, returned to its start and unrotated, and only then
          // marked idle for reuse.
          pt.ObjectToPool.SetActive(false);
          pt.ParticleTransform.position = tmpPosition;
          pt.ParticleTransform.rotation = Quaternion.identity;
          pt.Tweening = false;
        });
      }
    }

    private void PlayParticleSimulation()
    {
      if (particleSystemEffect != null)
      {
        StartCoroutine(PlayParticleSystemWithDelay(delayParticleSystem));
      }
    }

    private System.Collections.IEnumerator PlayParticleSystemWithDelay(float time)
    {
      yield return new WaitForSeconds(time);
      // Reactivated here because OnDisable deactivates the system.
      particleSystemEffect.gameObject.SetActive(true);
      // Simulate advances the system by particleSimulationTime and pauses it; Play goes on from there.
      particleSystemEffect.Simulate(particleSimulationTime);
      particleSystemEffect.Play();
    }

    private void PauseParticleSimulation()
    {
      if (particleSystemEffect != null)
      {
        particleSystemEffect.Pause();
      }
    }

    private float GetRandom(float leftInclusive, float rightInclusive)
    {
      // Unity's float Random.Range includes both ends of the range.
      return Random.Range(leftInclusive, rightInclusive);
    }
  }
}
