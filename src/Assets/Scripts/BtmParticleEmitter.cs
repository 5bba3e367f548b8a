/*
 * Draws a field of drifting square sprites as one procedurally built mesh, in the editor as well
 * as in play mode. buildMesh sizes shared vertex, uv and index arrays to four corners per
 * particle, and each Particle writes its own quad into those arrays at offset id*4. Each frame
 * Update moves every particle, wraps it to the opposite edge of the bounds rectangle, and pushes
 * the vertex array back to the mesh. Quad sizes pulse through a pool of ten sine-driven scale
 * factors that particles draw from in turn through nextRandomValue. Setting ParticleNumber or
 * Rebuild regenerates every particle.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class BtmParticleEmitter : MonoBehaviour {
    public MeshFilter meshFilter;

    private Mesh mesh;
    private Vector3[] vertices;
    private Vector2[] uvs;
    private Color[] colors;
    private int[] triangles;

    private Particle[] particles;
    private ParticleBound bounds;

    private int randomizerId;
    private float resRandomizerValue;

    [BtmEditorLiveTweakData("ParticleNumber")]
    public int ParticleNumber { get => particleNumber; set { particleNumber = value; buildMesh(); } }

    [HideInInspector]
    [SerializeField]
	private int particleNumber = 10;

	private Vector2 m_screenSize = Vector2.zero;
	[BtmEditorLiveTweakData("ScreenSize")]
    public Vector2 ScreenSize
    {
        get
        {
            // Size is derived from the current bounds, so default bounds (-10,-10,10,10) read back
            // as (20,20).
            m_screenSize.x = m_particleBounds.z - m_particleBounds.x;
            m_screenSize.y = m_particleBounds.w - m_particleBounds.y;
            return m_screenSize;
        }
        set
        {
            // Centres the rectangle on the origin: a size of (8,4) gives bounds (-4,-2,4,2).
            m_screenSize = value;
            m_particleBounds.x = -m_screenSize.x * 0.5f;
            m_particleBounds.y = -m_screenSize.y * 0.5f;
            m_particleBounds.z = m_screenSize.x * 0.5f;
            m_particleBounds.w = m_screenSize.y * 0.5f;
            ParticleBounds = m_particleBounds;	// the particles wrap there too
        }
    }

    [BtmEditorLiveTweakData("Bounds")]
    public Vector4 ParticleBounds { get => m_particleBounds; set { m_particleBounds = value; bounds.min.x = m_particleBounds.x; bounds.min.y = m_particleBounds.y; bounds.max.x = m_particleBounds.z; bounds.max.y = m_particleBounds.w; } }
    
    [HideInInspector]
    [SerializeField]
    private Vector4 m_particleBounds = new Vector4(-10, -10, 10, 10);

    [BtmEditorLiveTweakData("MinRadius")]
    public float MinRadius { get => minRadius; set => minRadius = value; }
    [BtmEditorLiveTweakData("MaxRadius")]
    public float MaxRadius { get => maxRadius; set => maxRadius = value; }

    [HideInInspector]
    [SerializeField]
    private float minRadius = 0.2f;
    [HideInInspector]
    [SerializeField]
    private float maxRadius = 0.3f;

    [BtmEditorLiveTweakData("MinVelocity")]
    public Vector2 MinVelocity { get => minVelocity; set => minVelocity = value; }
    [BtmEditorLiveTweakData("MaxVelocity")]
    public Vector2 MaxVelocity { get => maxVelocity; set => maxVelocity = value; }

    [SerializeField]
    [HideInInspector]
    private Vector2 minVelocity = new Vector2(0.1f, 0.1f);
    [SerializeField]
    [HideInInspector]
    private Vector2 maxVelocity = new Vector2(1, 1);
    
    [BtmEditorLiveTweakData("GeneralSpeedMoveFactor")]
    public float GeneralSpeedMoveFactor { get => speedMoveFactor; set => speedMoveFactor = value; }
    
    [HideInInspector]
    [SerializeField]
    private float speedMoveFactor = 1;

    [BtmEditorLiveTweakData("GeneralSpeedScaleFactor")]
    public float GeneralSpeedScaleFactor { get => speedScaleFactor; set => speedScaleFactor = value; }
    [SerializeField]
    [HideInInspector]
    private float speedScaleFactor = 1;

    [BtmEditorLiveTweakData("MinMaxScaleFactor")]
    public Vector2 MinMaxScaleFactor { get => minMaxScaleFactor; set => minMaxScaleFactor = value; }

    [SerializeField]
    [HideInInspector]
    private Vector2 minMaxScaleFactor = Vector2.one;

    [BtmEditorLiveTweakData("Rebuild")]
    public bool Rebuild { get => false; set => buildMesh(); }

    /// <summary>
    /// Ten phase accumulators and the scale factors derived from them, shared by all particles
    /// regardless of particle count.
    /// </summary>
    private float[] randomizerTime = new float[10];
    private float[] randomizerValue = new float[10];

    void OnEnable()
    {
        // The mesh is created only once per component and kept across re-enables; meshFilter must
        // already be assigned.
        if (!mesh)
        {
            mesh = new Mesh();
            mesh.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable;
        }

        meshFilter.sharedMesh = mesh;

        buildMesh();
    }

    void OnDestroy()
    {
        if (mesh)
        {
            DestroyImmediate(mesh);	// made at runtime, not saved with the scene
        }
    }

    void buildMesh()
    {
        for (int i = 0; i < randomizerTime.Length; i++)
        {
            // Both arguments are int, so the int overload runs and phases are whole numbers 0 to
            // 99, which desynchronises the ten sine waves.
            randomizerTime[i] = UnityEngine.Random.Range(0, 100);
        }
        meshFilter.sharedMesh = mesh;

        bounds = new ParticleBound();
        bounds.min = new Vector2(this.ParticleBounds.x, this.ParticleBounds.y);
        bounds.max = new Vector2(this.ParticleBounds.z, this.ParticleBounds.w);
        
        // Four corners per particle and two triangles (six indices) per particle: 10 particles
        // give 40 vertices and 60 indices.
        vertices = new Vector3[particleNumber * 4];
        uvs = new Vector2[particleNumber * 4];
        colors = new Color[particleNumber * 4];

        triangles = new int[particleNumber * 2 * 3];
        for (int i = 0; i < particleNumber; i++)
        {
            // Corners are ordered bottom-left, bottom-right, top-right, top-left, so the triangles
            // are (0,2,1) and (0,3,2), both wound clockwise when viewed looking toward positive z.
            triangles[i * 6] = i * 4;
            triangles[i * 6 + 1] = i * 4 + 2;
            triangles[i * 6 + 2] = i * 4 + 1;

            triangles[i * 6 + 3] = i * 4;
            triangles[i * 6 + 4] = i * 4 + 3;
            triangles[i * 6 + 5] = i * 4 + 2;
        }

        particles = new Particle[particleNumber];

        for (int i = 0; i < particleNumber; i++)
        {
            particles[i] = new Particle();
            // init fills this particle's quad in the arrays above, so the arrays must be allocated
            // before this loop.
            particles[i].init(i, this);
        }

        mesh.Clear();	// the old triangles may index past a smaller particle count
        // Vertices are assigned before triangles because Unity rejects indices that exceed the
        // current vertex count.
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
    }
    
    void OnBecameVisible()
    {
        // The component only ticks while a camera can see the renderer.
        this.enabled = true;
    }

    void OnBecameInvisible()
    {
        this.enabled = false;
    }

    void Update()
    {
        float dt = Time.deltaTime;
        float dtMove = dt * speedMoveFactor;
        float dtScale = dt * speedScaleFactor;
        for (int i = 0; i < randomizerTime.Length; i++)
        {
            randomizerTime[i] += dtScale;
            // Each factor oscillates between MinMaxScaleFactor.x and .y; at phase 0 the sine term
            // gives 0.5, the midpoint. With the default (1,1) every factor stays 1.
            randomizerValue[i] = Mathf.Lerp(MinMaxScaleFactor.x, MinMaxScaleFactor.y, Mathf.Sin(randomizerTime[i]) * 0.5f + 0.5f);
        }
        if (particles != null)
        {
            for (int i = 0; i < particleNumber; i++)
            {
                if (particles[i] != null)
                {
                    particles[i].Update(dtMove);
                }
            }
            // Only positions change per frame, so uvs and triangles are not reassigned; the array
            // is pushed to the mesh in full each frame.
            mesh.vertices = vertices;
        }
    }

    private float nextRandomValue()
    {
        resRandomizerValue = randomizerValue[randomizerId];
        // The index persists across frames, so with 3 particles frame one uses slots 0 to 2 and
        // the next uses 3 to 5; with exactly 10 particles each particle keeps the same slot.
        randomizerId = (randomizerId + 1) % (randomizerValue.Length);
        return resRandomizerValue;
    }

    public class ParticleBound
    {
        public Vector2 min;
        public Vector2 max;
    }

    /// <summary>
    /// Holds one particle's motion state and writes its geometry straight into the emitter's
    /// private arrays, which a nested class may access.
    /// </summary>
    public class Particle
    {
        private BtmParticleEmitter emitter;
        private int id;
        private Vector2 velocity;

        private Vector2 position;
        private float radius;

        public void init(int _id, BtmParticleEmitter _emitter)
        {
            this.emitter = _emitter;
            this.id = _id;
            // Spawn position, radius and each velocity axis are drawn uniformly between the
            // emitter's current limits; z is left at the array default of 0.
            position = new Vector2(UnityEngine.Random.Range(emitter.bounds.min.x, emitter.bounds.max.x), UnityEngine.Random.Range(emitter.bounds.min.y, emitter.bounds.max.y));
            radius = UnityEngine.Random.Range(emitter.MinRadius, emitter.MaxRadius);
            velocity = new Vector2(UnityEngine.Random.Range(emitter.minVelocity.x, emitter.maxVelocity.x), UnityEngine.Random.Range(emitter.minVelocity.y, emitter.maxVelocity.y));

            int a = id * 4;
            int b = id * 4 + 1;
            int c = id * 4 + 2;
            int d = id * 4 + 3;
            
            this.emitter.vertices[a].x = position.x - radius;
            this.emitter.vertices[a].y = position.y - radius;

            this.emitter.vertices[b].x = position.x + radius;
            this.emitter.vertices[b].y = position.y - radius;

            this.emitter.vertices[c].x = position.x + radius;
            this.emitter.vertices[c].y = position.y + radius;

            this.emitter.vertices[d].x = position.x - radius;
            this.emitter.vertices[d].y = position.y + radius;

            this.emitter.uvs[a].x = 0;
            this.emitter.uvs[a].y = 0;

            this.emitter.uvs[b].x = 1;
            this.emitter.uvs[b].y = 0;

            this.emitter.uvs[c].x = 1;
            this.emitter.uvs[c].y = 1;

            this.emitter.uvs[d].x = 0;
            this.emitter.uvs[d].y = 1;
            
            this.emitter.colors[a] = Color.white;
            this.emitter.colors[b] = Color.white;
            this.emitter.colors[c] = Color.white;
            this.emitter.colors[d] = Color.white;
        }

        public void Update(float _dt)
        {
            // Overshoot is discarded on wrap: with max.x 10, a particle reaching 10.3 reappears
            // exactly at min.x.
            position += velocity * _dt;
            if (position.x > emitter.bounds.max.x)
            {
                position.x = emitter.bounds.min.x;
            }
            else if (position.x < emitter.bounds.min.x)
            {
                position.x = emitter.bounds.max.x;
            }

            if (position.y > emitter.bounds.max.y)
            {
                position.y = emitter.bounds.min.y;
            }
            else if (position.y < emitter.bounds.min.y)
            {
                position.y = emitter.bounds.max.y;
            }
            
            int a = id * 4;
            int b = id * 4 + 1;
            int c = id * 4 + 2;
            int d = id * 4 + 3;

            // The stored radius never changes; only the drawn quad scales, so with radius 0.2 and
            // factor 1.5 the quad spans 0.6 units.
            float fakeRadius = radius * emitter.nextRandomValue();
            this.emitter.vertices[a].x = position.x - fakeRadius;
            this.emitter.vertices[a].y = position.y - fakeRadius;

            this.emitter.vertices[b].x = position.x + fakeRadius;
            this.emitter.vertices[b].y = position.y - fakeRadius;

            this.emitter.vertices[c].x = position.x + fakeRadius;
            this.emitter.vertices[c].y = position.y + fakeRadius;

            this.emitter.vertices[d].x = position.x - fakeRadius;
            this.emitter.vertices[d].y = position.y + fakeRadius;
        }
    }
}
