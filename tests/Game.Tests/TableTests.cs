using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's data tables, loaded from the shipped resources as CommonData loads them.
public class TableTests
{
	[Fact]
	public void CommonDataLoadsTheTablesFromResources()
	{
		EngineLoop.Reset();
		EngineLoop.RealTime = true;
		EngineLoop.ResourcesPath = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources");

		CommonData.Instance.LoadDataFromCache();

		Assert.True(EngineLoop.RunUntil(() => CommonData.Instance.CachedDataLoaded, 1200));
		// Table/PlayerLevelData: one row a level, read by column position
		Game.PlayerLevelData level2 = CommonData.Instance.PlayerLevelDataTable.Get(2);
		Assert.Equal(250, level2.m_RequiredExp);
		Assert.Equal(32, level2.m_MaxStamina);
		// Table/UIContent: quoted text keyed by id
		Assert.Equal("Retry", CommonData.Instance.TranslatedString(5000024));
		EngineLoop.Reset();
	}

	[Fact]
	public void QuotedCellKeepsItsCommasAndMissingRowsReadAsAbsent()
	{
		StringTable table = new StringTable();

		table.ParseText("1,\"one, two\"\r\n2,\"three\"\r\n");

		Assert.Equal("one, two", table.GetString(1));
		Assert.Equal("three", table.GetString(2));
		Assert.Null(CommonData.Instance.PlayerLevelDataTable.Get(1000));
	}

	// PartMeshData: a bone's vertex file, written where none was yet (the export's folder,
	// Assets/Resources), reads back from Resources as it was written
	[Fact]
	public void BoneVertexFileWrittenAnewReadsBack()
	{
		string cwd = Environment.CurrentDirectory;
		string folder = Path.Combine(Path.GetTempPath(), "partmesh-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		try
		{
			Environment.CurrentDirectory = folder;
			EngineLoop.Reset();
			EngineLoop.ResourcesPath = Path.Combine(folder, "Assets", "Resources");
			CBoneMesh bone = new CBoneMesh { m_sBoneName = "Hips" };
			bone.AddIndices(new[] { 7, 3, 9 });

			bone.WriteVerticesFile("Body", "hero");

			Assert.Equal(new[] { 7, 3, 9 }, SkinnedMeshTool.LoadVerticesFile("hero", "Body", "Hips"));
		}
		finally
		{
			Environment.CurrentDirectory = cwd;
			EngineLoop.Reset();
			Directory.Delete(folder, true);
		}
	}
}
