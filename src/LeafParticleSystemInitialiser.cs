/*
 * Creates the ambient leaf particle system once, when injection calls Start, and sizes it to the
 * map. The emitter is a box 1 wide, 2 high and mapSize deep, centred along z. Particle lifetime
 * and emission rate both grow with map size.
 */
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single)]
public class LeafParticleSystemInitialiser
{
    [Inject]
    void Start(DiContainer DiContainer, MapSizeInfo mapSize, ShaderInfo shaderInfo)
    {
        var leafParticleSystem = DiContainer.InstantiatePrefabResourceForComponent<ParticleSystem>("effects/LeafEnvironmentParticleSystem/leafEnvironmentParticleSystem");
        float mapHeight = 2f;
        float leavesPerTileAndSecond = 0.025f;

        // For example, a map size of 64 gives position (0, 1, 32), shape scale (1, 2, 64),
        // lifetime 192 and 64 × 0.025 = 1.6 leaves per second. With an odd size the integer
        // division rounds down, so 65 gives z = 32.
        leafParticleSystem.transform.position = new Vector3(0, mapHeight / 2, (int)mapSize / 2);

        ParticleSystem.ShapeModule shapeModule = leafParticleSystem.shape;
        shapeModule.scale = new Vector3(1, mapHeight, (int)mapSize);

        ParticleSystem.MainModule mainModule = leafParticleSystem.main;
        mainModule.startLifetime = (int)mapSize * 3;

        ParticleSystem.EmissionModule emissionModule = leafParticleSystem.emission;
        emissionModule.rateOverTime = (int)mapSize * leavesPerTileAndSecond;

        ParticleSystemRenderer particleSystemRenderer = leafParticleSystem.GetComponent<ParticleSystemRenderer>();
        particleSystemRenderer.material.color = shaderInfo.EnvironmentParticleColor;
    }
}
