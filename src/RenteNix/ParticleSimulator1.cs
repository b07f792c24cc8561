/*
 * Runs a pool of sprite particles across a configurable rectangle, launching several at random on
 * each timer tick. Awake instantiates every clone of every type at a random point on the start
 * edge and wraps it in a Particle that combines the global settings with that type's additive
 * speed and sway, its rotation, bump and side-drift flags, and its colour. Update activates up to
 * howManyAtSameTime idle particles per tick, then moves every particle. An active particle
 * rotates, travels in world space straight or with a sine sway, and on passing the far boundary is
 * put back on the start edge at a new random cross position and returned to the idle pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenteNix
{
public class ParticleSimulator1 : MonoBehaviour {

    [Space(10)]
    [Header("GLOBAL PARTICLE SETTINGS:")]
    [Space(10)]
    [Tooltip("check for vertical moving, uncheck for horizontal")]
    [SerializeField]
    private bool vertical;
    [Tooltip("select for bumping effect of particles")]
    [SerializeField]
    private bool bumping;


    [Space(10)]
    [Header("LOCAL PARTICLE SETTINGS:")]
    [SerializeField]
    private ParticleType[] particlesList;

    [Tooltip("select for moving from down to up vertical, or from left to right horizontal")]
    [SerializeField]
    private bool directionCasual = true;

    [Tooltip("rotate particles or not")]
    [SerializeField]
    private bool rotate = true;

    [Tooltip("speed of particle")]
    [Space(10)]
    [SerializeField]
    private float particleSpeed = 20.0f;

    [Tooltip("is speed average or static")]
    [SerializeField]
    private bool isSpeedAverage = true;

    [Tooltip("time between spawns")]
    [Space(10)]
    [SerializeField]
    private float timerCountDown = 1.5f;

    [Tooltip("how many of them is send together INT")]
    [SerializeField]
    private int howManyAtSameTime = 1;

    [Tooltip("speed increasing radian - value 0.005 - 0.04 etc small numbers")]
    [Space(10)]
    [SerializeField]
    private float bumpingForce;

    [Tooltip("additive random MIN - value 0.005 - 0.04 etc small numbers")]
    [SerializeField]
    private float additiveRandomBumpingForceMIN;

    [Tooltip("additive random MAX - value 0.005 - 0.04 etc small numbers")]
    [SerializeField]
    private float additiveRandomBumpingForceMAX;

    [Tooltip("rotate particles or not")]
    [SerializeField]
    private float xAxisRotateSpeed = 10f;

    [Tooltip("rotate particles or not")]
    [SerializeField]
    private float yAxisRotateSpeed = 10f;

    [Tooltip("rotate particles or not")]
    [SerializeField]
    private float zAxisRotateSpeed = 10f;

    [Tooltip("random rotate from 0 to set values")]
    [SerializeField]
    private bool randomRotateZeroToSetValues = true;

    /// <summary>
    /// These bounds serve both as spawn edges and as the limits that send a particle back, and are
    /// compared with world positions.
    /// </summary>
    [Header("BOUNDARIES OF PARTICLE SYSTEM:")]
    [Space(10)]
    [Tooltip("DEFAULT -625")]
    [SerializeField]
    private float casualX = -625;
    [Tooltip("DEFAULT 625")]
    [SerializeField]
    private float nonCasualX = 625;
    [Tooltip("DEFAULT -400")]
    [SerializeField]
    private float botDefaultY = -400;
    [Tooltip("DEFAULT 400")]
    [SerializeField]
    private float topDefaultY = 400;

    [Tooltip("DEFAULT 8.6")]
    [SerializeField]
    private float defaultZ;

    private bool onlyTopScreen;

    float launchTime;
    GameObject tempParticle;
    [Tooltip("list of particles")]
    [SerializeField]
    private List<Particle> listParticles;
    float currentY;
    float currentX;

    void Awake()
    {
        // The start edge depends on serialized bounds, which field initializers cannot read, so it
        // is set here.
        currentY = botDefaultY;
        currentX = casualX;
        // The first launch happens on the first Update after time moves past this moment.
        launchTime = Time.time;
        if (!directionCasual)
        {
            if (vertical)
            {
                currentY = topDefaultY;
            }
            else
            {
                currentX = nonCasualX;
            }

        }

        if (vertical)
        {
            currentX -= 18;
        }

        // Any list held from the inspector is replaced, so the pool is always rebuilt from
        // particlesList.
        listParticles = new List<Particle>();
        FillParticlesList();
    }

    void FillParticlesList()
    {
        // A type with count 0 adds nothing.
        foreach (var particle in particlesList)
        {
            for (int j = 0; j < particle.count; j++)
            {

                if (vertical)
                {
                    // Vertical clones start on the bottom or top edge at a random x between the
                    // two X bounds.
                    tempParticle = Instantiate(particle.prefab, new Vector3(UnityEngine.Random.Range(casualX, nonCasualX), currentY, defaultZ), particle.prefab.transform.rotation);
                }
                else
                {
                    // Horizontal clones start on the left or right edge at a random y between the
                    // two Y bounds.
                    tempParticle = Instantiate(particle.prefab, new Vector3(currentX, UnityEngine.Random.Range(botDefaultY, topDefaultY), defaultZ), particle.prefab.transform.rotation);
                }

                // The clone is tinted, not the shared prefab.
                particle.ChangeAlpha(tempParticle);

                tempParticle.SetParent(gameObject);



                // Arguments are positional and many neighbours share a type, so swapping two
                // floats or bools still compiles but changes behaviour; the order must match the
                // Particle constructor.
                Particle particleNew = new Particle(tempParticle, particle.GetRotate(), particle.GetSpeed(), particle.GetBump(), particle.GetBumpBool(), particle.GetSideFlyStrength(), bumping, directionCasual, particleSpeed, isSpeedAverage, vertical, bumpingForce, 
                    additiveRandomBumpingForceMIN, additiveRandomBumpingForceMAX, casualX, nonCasualX, botDefaultY, topDefaultY, 
                    rotate, xAxisRotateSpeed, yAxisRotateSpeed, zAxisRotateSpeed, randomRotateZeroToSetValues);
                listParticles.Add(particleNew);
            }
        }
    }


    void Update () {

		// The timer restarts from the current time after each tick, so a long frame delays the
		// next launch rather than causing catch-up launches.
		if(Time.time > launchTime)
        {
            // Each call draws from the idle particles that remain, so one tick launches distinct
            // particles; when fewer are idle the extra calls do nothing, and a count of 0 or less
            // launches none while still restarting the timer.
            for (int i=0; i<howManyAtSameTime; i++)
            {
                ActivateRandomBubble();
            }
            
            launchTime = Time.time + timerCountDown;
        }

        // Idle particles are moved too, so their edge check still runs.
        foreach (var particle in listParticles)
        {
            particle.Move();
        }

    }

    void ActivateRandomBubble()
    {
        // Draws uniformly among idle particles only; when all are active the call launches
        // nothing.
        List<Particle> list = new List<Particle>();
        foreach (var particle in listParticles)
        {
            if (!particle.IsActive())
            {
                list.Add(particle);
            }
        }
        if(list.Count > 0)
        {
            list[UnityEngine.Random.Range(0, list.Count)].Activate();
        }
    }

    [Serializable]
    public class ParticleType
    {
        /// <summary>
        /// Added to the global particleSpeed before any random spread is applied.
        /// </summary>
        [Tooltip("concrete list of particles speed additive to global speed")]
        [SerializeField]
        private float additiveSpeed;

        /// <summary>
        /// Added to the global bumpingForce to form this type's sway phase step.
        /// </summary>
        [Tooltip("concrete list of particles bump additive to global bump")]
        [SerializeField]
        private float additiveBump;

        [Tooltip("rotate or not that certain type")]
        [SerializeField]
        private bool rotate = true;
        [Tooltip("bump or not that certain type")]
        [SerializeField]
        private bool bump = true;

        /// <summary>
        /// Used as the cross-axis component of the travel vector whenever this type moves without
        /// sway.
        /// </summary>
        [Tooltip("IF YOU DONT BUMP FLY TO SIDE (-1,1)")]
        [Space(10)]
        [Header("disable bump and change 0 to (-1..1)")]
        [SerializeField]
        private float flyToSide;

        [Tooltip("change color of certain type of particles")]
        [SerializeField]
        private Color particleColor = Color.white;

        public GameObject prefab;
        [Space(10)]
        public int count;

        public bool GetRotate()
        {
            return rotate;
        }

        public float GetSpeed()
        {
            return additiveSpeed;
        }

        public float GetBump()
        {
            return additiveBump;
        }

        public bool GetBumpBool()
        {
            return bump;
        }

        public float GetSideFlyStrength()
        {
            return flyToSide;
        }

        /// <summary>
        /// Replaces the whole sprite colour, alpha included, with particleColor rather than tinting
        /// the existing colour.
        /// </summary>
        public void ChangeAlpha(GameObject particle)
        {
            var sprite = particle.GetComponent<tk2dSprite>();
            sprite.color = particleColor;

        }

        public float ReturnCount()
        {
            return count;
        }
    }

    class Particle
    {
        bool bumping;
        Vector3 direction;
        bool active;
        GameObject go;
        float speed;
        float radBumping;
        float bumpingSpeed;
        float directionY;

        /// <summary>
        /// These defaults are always overwritten by the constructor with the simulator's bounds.
        /// </summary>
        float botDefaultY = -400f;
        float topDefaultY = 400f;

        float casualX = -625;
        float nonCasualX = 625;
        bool vertical;

        bool rotate;
        float xAxisSpeed;
        float yAxisSpeed;
        float zAxisSpeed;
        /// <summary>
        /// Per-axis rotation speeds drawn once at construction, between 0 and the set value, so
        /// each particle keeps its own fixed rate.
        /// </summary>
        float xAxisSpeedRand;
        float yAxisSpeedRand;
        float zAxisSpeedRand;
        bool randomRotateZeroToSetValues;
        bool rotateConcreteListOfObjects;
        bool bumpBoolConcreteListOfObjects;
        float sideFly;

        public Particle(GameObject go, bool rotateConcreteListOfObjects, float speedConcreteListOfObjects, float bumpConcreteListOfObjects, bool bumpBoolConcreteListOfObjects, float sideFly, bool bumping, bool directionCasual, float speed, bool isSpeedAver, bool vertical, float bumpingForce,
            float bumpingForceMIN, float bumpingForceMAX, float casX, float nonCasX, float BotY, float TopY, bool rotate, float xAxisSpeed, float yAxisSpeed, float zAxisSpeed, bool randomRotateZeroToSetValues)
        {
            casualX = casX;
            nonCasualX = nonCasX;
            botDefaultY = BotY;
            topDefaultY = TopY;

            this.go = go;
            active = false;
            this.bumping = bumping;
            if (isSpeedAver)
            {
                // The base is global speed plus the type's additive speed; average mode draws from
                // half to one and a half times it: 20 + 10 = 30 gives 15 to 45, while fixed mode
                // uses 30 exactly.
                this.speed = UnityEngine.Random.Range(speed + speedConcreteListOfObjects - (speed + speedConcreteListOfObjects) / 2, speed + speedConcreteListOfObjects + (speed + speedConcreteListOfObjects) / 2);
            }
            else
            {
                this.speed = speed + speedConcreteListOfObjects;
            }
            // Sway phase step in radians per Move call: additiveBump 0.01 + bumpingForce 0.02 + a
            // draw in 0.005 to 0.01 gives 0.035 to 0.04.
            bumpingSpeed = bumpConcreteListOfObjects + bumpingForce + UnityEngine.Random.Range(bumpingForceMIN, bumpingForceMAX);

            this.vertical = vertical;
            this.rotate = rotate;
            this.xAxisSpeed = xAxisSpeed;
            this.yAxisSpeed = yAxisSpeed;
            this.zAxisSpeed = zAxisSpeed;
            xAxisSpeedRand = UnityEngine.Random.Range(0, xAxisSpeed);
            yAxisSpeedRand = UnityEngine.Random.Range(0, yAxisSpeed);
            zAxisSpeedRand = UnityEngine.Random.Range(0, zAxisSpeed);
            this.randomRotateZeroToSetValues = randomRotateZeroToSetValues;

            this.rotateConcreteListOfObjects = rotateConcreteListOfObjects;
            this.bumpBoolConcreteListOfObjects = bumpBoolConcreteListOfObjects;
            this.sideFly = sideFly;

            if (directionCasual)
            {
                directionY = 1;
            }
            else
            {
                directionY = -1;
            }
        }

        public void Move()
        {
            if (active)
            {
                // Rotation needs both the global and the type's flag; Rotate takes degrees about
                // the object's own axes, so an axis speed of 10 turns 6 × 10 = 60 degrees per
                // second.
                if (rotate)
                {
                    // Random mode uses the per-particle speeds drawn in the constructor; otherwise
                    // every particle turns at the set speeds.
                    if (randomRotateZeroToSetValues)
                    {
                        if (rotateConcreteListOfObjects)
                        {
                            go.transform.Rotate(6 * xAxisSpeedRand * Time.deltaTime, 6 * yAxisSpeedRand * Time.deltaTime, 6 * zAxisSpeedRand * Time.deltaTime);
                        }
                    }
                    else
                    {
                        if (rotateConcreteListOfObjects)
                        {
                            go.transform.Rotate(6 * xAxisSpeed * Time.deltaTime, 6 * yAxisSpeed * Time.deltaTime, 6 * zAxisSpeed * Time.deltaTime);
                        }
                    }
                }

                // Global bumping enables the sway, but a type whose bump flag is off travels
                // straight with its side drift instead; without global bumping every type travels
                // that way.
                if (bumping)
                {

                    // Translate runs in world space, so a rotating sprite still travels straight
                    // across the screen.
                    Vector2 translation = new Vector2(directionY, Mathf.Sin(radBumping)) * speed * Time.deltaTime;
                    if (vertical)
                    {
                        if (bumpBoolConcreteListOfObjects)
                        {
                            // The components are swapped so travel runs along y and the sine sway
                            // along x.
                            go.transform.Translate(new Vector3(translation.y, translation.x), Space.World);
                        }
                        else
                        {
                            // sideFly scales the cross-axis drift against forward speed: sideFly
                            // 0.5 at speed 20 moves 10 units a second sideways and 20 forward.
                            go.transform.Translate(new Vector3(sideFly, directionY, 0) * speed * Time.deltaTime, Space.World);
                        }
                        
                    }
                    else
                    {
                        if (bumpBoolConcreteListOfObjects)
                        {
                            go.transform.Translate(new Vector3(translation.x, translation.y), Space.World);
                        }
                        else
                        {
                            go.transform.Translate(new Vector3(directionY, sideFly, 0) * speed * Time.deltaTime, Space.World);
                        }
                        

                    }
                    // The phase advances once per call, even for types that do not sway, so the
                    // sway period is counted in frames.
                    radBumping += bumpingSpeed;
                }
                else
                {
                    if (vertical)
                    {
                        go.transform.Translate(new Vector3(sideFly, directionY, 0) * speed * Time.deltaTime, Space.World);
                    }
                    else
                    {
                        go.transform.Translate(new Vector3(directionY, sideFly, 0) * speed * Time.deltaTime, Space.World);
                    }
                }
            }

            // The check runs for idle particles too; with the far bound beyond the start edge, as
            // in the defaults, a resting particle never triggers it.
            if (directionY == 1)
            {
                if (vertical)
                {
                    // On passing the top the particle returns to the bottom edge at a fresh random
                    // x and becomes idle, ready for the next launch.
                    if (go.transform.position.y >= topDefaultY)
                    {
                        go.transform.position = new Vector3(UnityEngine.Random.Range(casualX, nonCasualX), botDefaultY, go.transform.position.z);
                        Deactivate();
                    }
                }
                else
                {
                    // Horizontal particles also go back to the idle pool here, restarting on the
                    // left edge at a new random y.
                    if (go.transform.position.x >= nonCasualX)
                    {
                        go.transform.position = new Vector3(casualX, UnityEngine.Random.Range(botDefaultY, topDefaultY), go.transform.position.z);
                        Deactivate();
                    }
                }
            }
            else
            {
                if (vertical)
                {
                    // The mirrored case for downward travel: back to the top edge at a new random
                    // x, then idle.
                    if (go.transform.position.y <= botDefaultY)
                    {
                        go.transform.position = new Vector3(UnityEngine.Random.Range(casualX, nonCasualX), topDefaultY, go.transform.position.z);
                        Deactivate();
                    }
                }
                else
                {
                    // The mirrored case for right-to-left travel: back to the right edge at a new
                    // random y, then idle.
                    if (go.transform.position.x <= casualX)
                    {
                        go.transform.position = new Vector3(nonCasualX, UnityEngine.Random.Range(botDefaultY, topDefaultY), go.transform.position.z);
                        Deactivate();
                    }
                }
            }
        }

        public bool IsActive()
        {
            return active;
        }

        public void Activate()
        {
            active = true;
        }

        void Deactivate()
        {
            active = false;
        }
    }
}
}
