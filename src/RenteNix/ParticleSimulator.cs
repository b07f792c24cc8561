/*
 * Builds a fixed pool of sprite particles from the configured types, lined up evenly along a start
 * edge, and sends them across the screen one at a time. Awake picks the start edge from the
 * direction and orientation flags and instantiates every clone; Update activates one random idle
 * particle on each timer tick and then moves every particle. A Particle travels straight or with a
 * sine sway. A vertical one that reaches the far edge is put back on its start edge and returns to
 * the idle pool, while a horizontal one wraps to its start edge and keeps moving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenteNix
{
public class ParticleSimulator : MonoBehaviour {

    [Tooltip("check for vertical moving, uncheck for horizontal")]
    [SerializeField]
    private bool vertical;
    [Tooltip("select for bumping effect of particles")]
    [SerializeField]
    private bool bumping;


    [Header("PARTICLE SETTINGS:")]
    [SerializeField]
    private ParticleType[] particlesList;

    [Tooltip("select for moving from down to up vertical, or from left to right horizontal")]
    [SerializeField]
    private bool directionCasual = true;

    [Tooltip("type average speed of falling here.. random speed for each particle will be initialized")]
    [SerializeField]
    private float averageSpeed = 20.0f;

    [Tooltip("time between spawns")]
    [SerializeField]
    private float timerCountDown = 1.5f;

    const float casualX = -155;
    const float nonCasualX = 1250;
    float currentY = botDefaultY;
    float currentX = casualX;
    [SerializeField]
    private float defaultZ;
    const float botDefaultY = -15f;
    const float topDefaultY = 835f;

    [SerializeField]
    private bool onlyTopScreen;

    float launchTime;
    GameObject tempParticle;
    [Tooltip("list of particles")]
    [SerializeField]
    private List<Particle> listParticles;


    void Awake()
    {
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
            // Vertical rows start 18 units left of the casual edge, so currentX becomes -173.
            currentX -= 18;
        }

        if(!vertical && onlyTopScreen)
        {
            // Top-only horizontal rows start 350 units higher and, with the halved spacing, fill y
            // from 335 to 735.
            currentY += 350;
        }
        // The spacing is a static field, so each simulator sets it again before placing its rows.
        ParticleType.ChangeToTopScreen(!vertical && onlyTopScreen);

        // Any list held from the inspector is replaced, so the pool is always rebuilt from
        // particlesList.
        listParticles = new List<Particle>();
        FillParticlesList();
    }

    void FillParticlesList()
    {
        // A type with count 0 adds nothing, and its spacing, which divides by count, is never
        // read.
        foreach (var particle in particlesList)
        {
            for (int j = 0; j < particle.count; j++)
            {

                if (vertical)
                {
                    // Each row cell is 1250 / count wide and clones sit at cell centres: count 5
                    // gives 250 spacing and, from currentX -173, x = -48, 202, 452, 702, 952.
                    tempParticle = Instantiate(particle.prefab, new Vector3(currentX + particle.ReturnVerticalSPace() / 2 + j* particle.ReturnVerticalSPace(), currentY, defaultZ), particle.prefab.transform.rotation);
                }
                else
                {
                    // Same centring along y with 800 / count spacing: count 4 from y -15 gives 85,
                    // 285, 485, 685.
                    tempParticle = Instantiate(particle.prefab, new Vector3(currentX, currentY + particle.ReturnHorizontalSpace() / 2 + j * particle.ReturnHorizontalSpace(), defaultZ), particle.prefab.transform.rotation);
                }

                // The clone gets the alpha, not the shared prefab.
                particle.ChangeAlpha(tempParticle);

                tempParticle.SetParent(gameObject);



                // Every Particle starts idle and waits for Update to activate it.
                Particle particleNew = new Particle(tempParticle, bumping, directionCasual, averageSpeed, vertical);
                listParticles.Add(particleNew);
            }
        }
    }


    void Update () {

		// launchTime advances by a fixed step instead of restarting from now, so after a long
		// frame the missed ticks are made up one per frame until it passes Time.time; a step of
		// zero or less activates one particle every frame.
		if(Time.time > launchTime)
        {
            ActivateRandomBubble();
            launchTime += timerCountDown;
        }

        // Idle particles are moved too, so their edge check still runs.
        foreach (var particle in listParticles)
        {
            particle.Move();
        }

    }

    void ActivateRandomBubble()
    {
        // Draws uniformly among idle particles only; when all are active the tick launches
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
        /// Scratch value used only inside ChangeAlpha.
        /// </summary>
        private Color particleColor;
        const float verticalSpacing = 1250;
        private static float horizontalSpacing = 800;

        public int count;
        public GameObject prefab;
        [SerializeField]
        private float alpha = 1f;

        public void ChangeAlpha(GameObject particle)
        {
            // Reads the clone's tk2dSprite colour and writes it back with only alpha replaced, so
            // the prefab's tint is kept.
            var sprite = particle.GetComponent<tk2dSprite>();
            particleColor = sprite.color;
            particleColor.a = alpha;
            sprite.color = particleColor;
        }

        public float ReturnVerticalSPace()
        {
            return verticalSpacing / count;
        }

        public float ReturnHorizontalSpace()
        {
            return horizontalSpacing / count;
        }
        public static void ChangeToTopScreen(bool topScreen)
        {
            horizontalSpacing = topScreen ? 400 : 800;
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

        const float botDefaultY = -15f;
        const float topDefaultY = 835f;

        const float casualX = -200;
        const float nonCasualX = 1250;
        bool vertical;

        public Particle(GameObject go, bool bumping, bool directionCasual, float speed, bool vertical)
        {
            this.go = go;
            active = false;
            this.bumping = bumping;
            // Uniform between half and one and a half times the average: 20 gives 10 to 30.
            this.speed = UnityEngine.Random.Range(speed - speed / 2, speed + speed / 2);
            // Sway phase step in radians, added once per Move call, so the sway period is counted
            // in frames.
            bumpingSpeed = UnityEngine.Random.Range(0.01f, 0.04f);
            this.vertical = vertical;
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
                if (bumping)
                {
                    // x carries the travel and y the sine sway; the vertical case swaps them so
                    // travel runs along y. Translate here moves along the object's local axes.
                    Vector2 translation = new Vector2(directionY ,Mathf.Sin(radBumping)) * speed * Time.deltaTime;
                    if (vertical)
                    {
                        go.transform.Translate(new Vector3(translation.y, translation.x));
                    }
                    else
                    {
                        go.transform.Translate(new Vector3(translation.x, translation.y));

                    }
                    radBumping += bumpingSpeed;
                }
                else
                {
                    if (vertical)
                    {
                        go.transform.Translate(new Vector3(0, directionY, 0) * speed * Time.deltaTime);
                    }
                    else
                    {
                        go.transform.Translate(new Vector3(directionY, 0, 0) * speed * Time.deltaTime);
                    }
                }
            }

            // The edge check runs whether or not the particle is active; idle ones rest on their
            // start edge and do not trigger it.
            if(directionY == 1)
            {
                if (vertical)
                {
                    if (go.transform.position.y >= topDefaultY)
                    {
                        // Only y is reset, so the particle keeps its column and waits in the pool
                        // for reactivation.
                        go.transform.position = new Vector3(go.transform.position.x, botDefaultY, go.transform.position.z);
                        Deactivate();
                    }
                }
                else
                {
                    // A horizontal particle wraps to x -200 and is not deactivated, so once
                    // launched it keeps crossing and never returns to the idle pool.
                    if (go.transform.position.x >= nonCasualX)
                    {
                        go.transform.position = new Vector3(casualX, go.transform.position.y, go.transform.position.z);
                    }
                }
            }
            else
            {
                if (vertical)
                {
                    if (go.transform.position.y <= botDefaultY)
                    {
                        go.transform.position = new Vector3(go.transform.position.x, topDefaultY, go.transform.position.z);
                        Deactivate();
                    }
                }
                else
                {
                    if (go.transform.position.x <= casualX)
                    {
                        // The mirrored wrap for right-to-left travel, again leaving the particle
                        // active.
                        go.transform.position = new Vector3(nonCasualX, go.transform.position.y, go.transform.position.z);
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
