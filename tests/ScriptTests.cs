using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

// The game's scripts that stand on their own, run by the engine stand-in.
public class ScriptTests
{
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
        Assert.Equal(new[] { 0, 3, 1, 1, 3, 2 }, mesh.GetIndices(0));
        Assert.Equal(new[] { 4, 6, 5 }, mesh.GetIndices(1));
        Assert.Equal(new[] { 7, 8 }, mesh.GetIndices(2));
        Assert.Equal(MeshTopology.Lines, mesh.GetTopology(2));
        Assert.Equal(MeshTopology.Triangles, mesh.GetTopology(1));
        // The triangle's own normal: (b - a) x (c - a) points down for this winding.
        Assert.Equal(-1f, mesh.normals[4].y, 3);

        // GetMesh empties the builder but leaves the mesh as it was.
        Assert.Empty(builder.vertices);
        Assert.Empty(builder.indices);
        Assert.Equal(9, mesh.vertices.Length);
    }

    [Fact]
    public void MaterialFactoryCachesByShaderNameAndDestroysOnDispose()
    {
        var factory = new MaterialFactory();

        Material material = factory.Get("Unlit/Color");

        Assert.Same(material, factory.Get("Unlit/Color"));
        Assert.Equal("PostFX - Color", material.name);
        Assert.Equal(HideFlags.DontSave, material.hideFlags);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/No Such Shader"));

        factory.Dispose();
        Engine.Frame();
        Assert.True(material == null);
        Assert.NotSame(material, factory.Get("Unlit/Color"));
    }

    [Fact]
    public void PlayerScoreKeepsOnlyAHigherScore()
    {
        Assert.Equal(0, PlayerScore.Get());
        Assert.True(PlayerScore.Update(12));
        Assert.False(PlayerScore.Update(5));
        Assert.Equal(12, PlayerScore.Get());
    }
}
