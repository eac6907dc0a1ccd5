/*
 * Runs game scripts and helpers that need no scene: mesh building, material caching, the stored
 * high score, physics-driven components and pooled explosions. Objects are made directly with new
 * GameObject or Engine.Template, given only the components each test needs, and time moves through
 * Engine.Run and Engine.Frame.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

// The game's scripts that stand on their own, run by the engine stand-in.
public class ScriptTests
{
    /// <summary>
    /// Clearing PlayerPrefs makes the high score start at 0 in every test.
    /// </summary>
    public ScriptTests()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
    }

    [Fact]
    public void MeshBuilderSharesVerticesAcrossSubmeshesAndRestartsIndices()
    {
        var mesh = new Mesh();
        var builder = new MeshBuilder(mesh);
        Vector3 a = new Vector3(0, 0, 0), b = new Vector3(1, 0, 0), c = new Vector3(1, 0, 1), d = new Vector3(0, 0, 1);

        builder.Begin(MeshTopology.Triangles);
        builder.AddQuad(a, b, c, d, Vector3.up, Color.white);
        builder.End();
        builder.Begin(MeshTopology.Triangles);
        builder.AddTriangle(a, b, c, Color.white);
        builder.End();
        builder.Begin(MeshTopology.Lines);
        builder.AddLine(a, d, Color.white);
        builder.End();

        Assert.Same(mesh, builder.GetMesh());
        Assert.Equal(3, mesh.subMeshCount);
        Assert.Equal(9, mesh.vertices.Length);
        // The quad is split along the b–d diagonal: a,d,b then b,d,c.
        Assert.Equal(new[] { 0, 3, 1, 1, 3, 2 }, mesh.GetIndices(0));
        Assert.Equal(new[] { 4, 6, 5 }, mesh.GetIndices(1));
        Assert.Equal(new[] { 7, 8 }, mesh.GetIndices(2));
        Assert.Equal(MeshTopology.Lines, mesh.GetTopology(2));
        Assert.Equal(MeshTopology.Triangles, mesh.GetTopology(1));
        // The triangle's own normal: (b - a) x (c - a) points down for this winding.
        Assert.Equal(-1f, mesh.normals[4].y, 3);

        // GetMesh empties the builder but leaves the mesh as it was.
        Assert.Empty(builder.vertices);
        // Only the builder's lists are emptied; the mesh that GetMesh returned still holds all 9
        // vertices.
        Assert.Empty(builder.indices);
        Assert.Equal(9, mesh.vertices.Length);
    }

    [Fact]
    public void MaterialFactoryCachesByShaderNameAndDestroysOnDispose()
    {
        var factory = new MaterialFactory();

        // Materials are cached per shader name, named "PostFX - " plus the shader name, and
        // flagged DontSave. An unknown shader name throws ArgumentException.
        Material material = factory.Get("Unlit/Color");

        Assert.Same(material, factory.Get("Unlit/Color"));
        Assert.Equal("PostFX - Color", material.name);
        Assert.Equal(HideFlags.DontSave, material.hideFlags);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/No Such Shader"));

        factory.Dispose();
        // The destroy takes effect at the end of the frame. After that, Unity-style equality
        // reports the material as null, and Get builds a new one because the cache was emptied.
        Engine.Frame();
        Assert.True(material == null);
        Assert.NotSame(material, factory.Get("Unlit/Color"));
    }

    [Fact]
    public void PlayerScoreKeepsOnlyAHigherScore()
    {
        Assert.Equal(0, PlayerScore.Get());
        // Update returns true only when the new score beats the stored one. 5 loses to 12, and 12
        // stays.
        Assert.True(PlayerScore.Update(12));
        Assert.False(PlayerScore.Update(5));
        Assert.Equal(12, PlayerScore.Get());
    }

    [Fact]
    public void EnemyGainsForwardSpeedEachFrame()
    {
        var enemy = new GameObject("Enemy", typeof(Rigidbody), typeof(Enemy));
        var body = enemy.GetComponent<Rigidbody>();
        // With gravity off, y velocity stays 0 and only the enemy's own push acts. Sampling at 0.5
        // and 1 second shows the forward speed rising.
        body.useGravity = false;

        Engine.Run(0.5f);
        float halfway = body.velocity.z;
        Engine.Run(0.5f);

        Assert.True(halfway > 0f);
        Assert.True(body.velocity.z > halfway);
        Assert.True(enemy.transform.position.z > 0f);
        Assert.Equal(0f, body.velocity.y);
    }

    [Fact]
    public void WheelSpinsWithTheArrowKeysAndDrivesTheMotionAmount()
    {
        var wheel = new GameObject("Wheel", typeof(Rigidbody), typeof(ExampleWheelController));
        var controller = wheel.GetComponent<ExampleWheelController>();
        var body = wheel.GetComponent<Rigidbody>();
        body.useGravity = false;
        controller.acceleration = 20f;
        controller.motionVectorRenderer = new GameObject("Renderer", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        var material = controller.motionVectorRenderer.material = new Material(Shader.Find("Standard"));
        int motionAmount = Shader.PropertyToID("_MotionAmount");

        Engine.Hold(KeyCode.UpArrow);
        Engine.Run(0.5f);
        // Holding up spins the wheel in negative x. Below the limit, _MotionAmount is minus the x
        // spin divided by 100.
        Assert.True(body.angularVelocity.x < -5f);
        Assert.Equal(-body.angularVelocity.x / 100f, material.GetFloat(motionAmount), 3);

        // Past 25 rad/s, well above the default cap of 7 that Start raised to 100.
        Engine.Run(1.5f);
        Assert.True(body.angularVelocity.x < -25f);
        // Beyond 25 rad/s the amount holds at 0.25. Holding down for 4 seconds reverses the spin
        // and gives -0.25.
        Assert.Equal(0.25f, material.GetFloat(motionAmount));

        Engine.Release(KeyCode.UpArrow);
        Engine.Hold(KeyCode.DownArrow);
        Engine.Run(4f);
        Assert.True(body.angularVelocity.x > 25f);
        Assert.Equal(-0.25f, material.GetFloat(motionAmount));

        controller.motionVectorRenderer = null;
        Engine.Frame();
        // The key is released so the held set is left empty.
        Engine.Release(KeyCode.DownArrow);
    }

    [Fact]
    public void ExplosionFromAPoolGrowsItsCubesAndIsReused()
    {
        var prefab = Engine.Template("Explosion", typeof(Explosion), typeof(AudioSource));
        var cube = new GameObject("Cube");
        var line = new GameObject("Line");
        cube.transform.SetParent(prefab.transform, false);
        line.transform.SetParent(prefab.transform, false);
        // The prefab's arrays point at its own children, so a copy can be checked to have its own.
        prefab.GetComponent<Explosion>().cubes = new[] { cube.transform };
        prefab.GetComponent<Explosion>().lines = new[] { line.transform };
        var pool = new GameObject("Pool", typeof(ObjectPool)).GetComponent<ObjectPool>();
        pool.objectPrefab = prefab;
        var at = new GameObject("At").transform;
        at.position = new Vector3(3, 1, 50);

        var explosion = pool.Obtain().GetComponent<Explosion>();
        // Begin moves the explosion to the given position and starts its sound.
        explosion.Begin(at);

        Assert.Equal(50f, explosion.transform.position.z);
        Assert.True(explosion.GetComponent<AudioSource>().isPlaying);
        Transform copiedCube = explosion.cubes[0];
        Assert.NotSame(cube.transform, copiedCube);
        Assert.Same(explosion.transform, copiedCube.parent);

        Engine.Run(1f);
        // 50 fixed steps, and the last one scales by the time before it: 1 + 0.98.
        Assert.Equal(1.98f, copiedCube.localScale.x, 3);
        Assert.NotEqual(Quaternion.identity, copiedCube.rotation);
        // The prefab's cube keeps scale one, so only the copy grew.
        Assert.Equal(Vector3.one, cube.transform.localScale);

        // Destroy through the pool deactivates the object and drops activeCount to 0. The next
        // Obtain hands back the same object, active again.
        pool.Destroy(explosion.gameObject);
        Assert.False(explosion.gameObject.activeInHierarchy);
        Assert.Equal(0, pool.activeCount);
        Assert.Same(explosion.gameObject, pool.Obtain());
        Assert.True(explosion.gameObject.activeInHierarchy);
    }
}
