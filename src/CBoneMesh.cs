/*
 * Collects a set of mesh vertex indices and the triangles built only from them, then writes both
 * as comma-separated text files. AddIndices must run before CreateTriangles, because each triangle
 * corner is rewritten as its position in m_iAllIndices. Both write methods put their file in
 * Assets/Resources/PartMeshData/<modelName>/<meshName>/ and name it after m_sBoneName.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class CBoneMesh
{
	public string m_sBoneName = "null";
	public List<string> m_sChildBoneName = new List<string>();
	public List<int> m_iIndices = new List<int>();
	
	public List<int> m_iAllIndices = new List<int>();
	
	public List<int> m_iTirangles = new List<int>();
	
	public CBoneMesh(){
		
	}
	
	/// <summary>
	/// Adds the name of the given bone first, then recurses depth-first into its children, so the
	/// whole subtree ends up in m_sChildBoneName.
	/// </summary>
	public void AddChildName(Transform bone){
		m_sChildBoneName.Add(bone.name);
		for(int i = 0; i < bone.childCount; i++){
			AddChildName(bone.GetChild(i));	
		}
	}
	
	/// <summary>
	/// Keeps the order in which indices are first seen and skips repeats. That order defines the
	/// local numbering used by CreateTriangles. Contains is a linear scan, so the cost grows
	/// quadratically with the index count.
	/// </summary>
	public void AddIndices(int[] indices){
		for(int i = 0;i < indices.Length;i++){
			if(!m_iAllIndices.Contains(indices[i]))
				m_iAllIndices.Add(indices[i]);
		}
	}
	
	/// <summary>
	/// Keeps only triangles whose three corners are all in m_iAllIndices. Each corner is replaced
	/// by its local position: with m_iAllIndices = [7,3,9], triangle (9,7,3) becomes (2,0,1).
	/// </summary>
	public void CreateTriangles(int[] triangles){
		for(int i = 0;i < triangles.Length/3f;i++){
			if(m_iAllIndices.Contains(triangles[i*3]) && m_iAllIndices.Contains(triangles[i*3 + 1]) && m_iAllIndices.Contains(triangles[i*3 + 2])){
				for(int j = 0;j < 3;j++)
					m_iTirangles.Add(m_iAllIndices.IndexOf(triangles[i*3 + j]));
			}
		}
	}
	/// <summary>
	/// Writes the vertices file.
	/// </summary>
	/// <param name='meshName'>
	/// Mesh name.
	/// </param>
	public void WriteVerticesFile(string meshName, string modelName){
		Directory.CreateDirectory("Assets/Resources/PartMeshData/" + modelName + "/" + meshName);
		
		// Uses the default bone name "null" unless m_sBoneName has been set.
		FileInfo fi = new FileInfo("Assets/Resources/PartMeshData/" + modelName + "/" + meshName + "/" + m_sBoneName +".txt");
		StreamWriter write;
		
		if(fi.Exists){
			fi.Delete();	
		}
		if (fi.Exists && (fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
			fi.Attributes = (FileAttributes)(Convert.ToInt32(fi.Attributes)-Convert.ToInt32(FileAttributes.ReadOnly));
		}
		// Writes values separated by commas with none after the last, for example "7,3,9". An
		// empty list gives an empty file.
		write = fi.CreateText();
		for(int i = 0;i < m_iAllIndices.Count;i++){
			write.Write(m_iAllIndices[i]);
			if(i != m_iAllIndices.Count-1){
				write.Write(',');
			}
		}
		write.Close();
		write.Dispose();

	}
	
	public void WriteTrianglesFile(string meshName,string modelName){
		Directory.CreateDirectory("Assets/Resources/PartMeshData/"+ modelName + "/" + meshName);
		
		// The "_Tri" suffix separates this file from the vertex file of the same bone. Its values
		// are positions in that vertex list, not original mesh indices.
		FileInfo fi = new FileInfo("Assets/Resources/PartMeshData/" + modelName + "/"+ meshName + "/" + m_sBoneName +"_Tri.txt");
		StreamWriter write;
		
		if(fi.Exists){
			fi.Delete();	
		}
		write = fi.CreateText();
		for(int i = 0;i < m_iTirangles.Count;i++){
			write.Write(m_iTirangles[i]);
			if(i != m_iTirangles.Count-1){
				write.Write(',');
			}
		}
		write.Close();
		write.Dispose();
	}
}
