/*
 * Draws a particle system's particles inside a UI canvas. Each frame, Update advances the
 * simulation on unscaled time and marks the graphic dirty, and the mesh rebuild that follows
 * copies out the live particles and emits one textured, colored quad for each of them. The
 * serialized particle system must be assigned, because both methods use it without a check.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent (typeof (CanvasRenderer))]
[RequireComponent (typeof (ParticleSystem))]
public class SparklingUIParticles : MaskableGraphic
{
    private int particleCount;
    /// <summary>
    /// UV rectangle stored as (uMin, vMin, uMax, vMax); the default maps each quad to the full
    /// texture, with corners (0,0), (0,1), (1,1) and (1,0).
    /// </summary>
    private Vector4 particleUV = new Vector4(0, 0, 1, 1);
    private ParticleSystem.Particle[] particles;
    [SerializeField] private ParticleSystem particleSys;
    private Texture particleTexture;
    private UIVertex[] quad = new UIVertex[4];

    public override Texture mainTexture => particleTexture;

    protected override void OnPopulateMesh(VertexHelper vertexHelper)
    {
        vertexHelper.Clear();
        particles = new ParticleSystem.Particle[particleSys.particleCount];
        particleCount = particleSys.GetParticles(particles);
        for (int i = 0; i < particleCount; i++)
        {
            var p = particles[i];
            // Half the current size per axis; a particle at (10, 20) with size 4 gets corners (8,
            // 18), (8, 22), (12, 22) and (12, 18).
            var scaleOffset = p.GetCurrentSize3D(particleSys) * 0.5f;
            quad[0] = UIVertex.simpleVert;
            quad[0].uv0 = new Vector2(particleUV.x, particleUV.y);
            quad[1] = UIVertex.simpleVert;
            quad[1].uv0 = new Vector2(particleUV.x, particleUV.w);
            quad[2] = UIVertex.simpleVert;
            quad[2].uv0 = new Vector2(particleUV.z, particleUV.w);
            quad[3] = UIVertex.simpleVert;
            quad[3].uv0 = new Vector2(particleUV.z, particleUV.y);
            var topLeft = new Vector2(p.position.x - scaleOffset.x, p.position.y - scaleOffset.y);
            var bottomRight = new Vector2(p.position.x + scaleOffset.x, p.position.y + scaleOffset.y);
            quad[0].position = new Vector2(topLeft.x, topLeft.y);
            quad[1].position = new Vector2(topLeft.x, bottomRight.y);
            quad[2].position = new Vector2(bottomRight.x, bottomRight.y);
            quad[3].position = new Vector2(bottomRight.x, topLeft.y);
            quad[0].color = particles[i].GetCurrentColor(particleSys);
            quad[1].color = particles[i].GetCurrentColor(particleSys);
            quad[2].color = particles[i].GetCurrentColor(particleSys);
            quad[3].color = particles[i].GetCurrentColor(particleSys);
            vertexHelper.AddUIVertexQuad(quad);
        }
    }

    void Update()
    {
        // Unscaled delta keeps the sparkles moving while Time.timeScale is zero; the two false
        // arguments leave out child systems and do not restart the system.
        particleSys.Simulate(Time.unscaledDeltaTime, false, false);
        SetAllDirty();
    }
}
