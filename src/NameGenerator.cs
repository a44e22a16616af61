/*
 * Builds random names from lists read from text resources. Each language's lists load on that
 * language's first GenerateName call, guarded by its _bInit flag. TW and CN names join a random
 * last name and a random first name; EN gives a last name only.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameGenerator {
	/// <summary>
	/// Set before loading, so a missing or empty table still counts as loaded, is not retried, and
	/// leaves its lists empty.
	/// </summary>
	bool _bInitTW = false;
	bool _bInitCN = false;
	bool _bInitEN = false;
	List<string> _LastNamesTW    = new List<string>();
	List<string> _FirstNamesTW    = new List<string>();
	List<string> _LastNamesCN    = new List<string>();
	List<string> _FirstNamesCN    = new List<string>();
	List<string> _LastNamesEN    = new List<string>();
	
	void _InitTW() {
		_bInitTW = true;
		_LoadLastNameTableTW();
		_LoadFirstNameTableTW();
	}
	
	void _InitCN() {
		_bInitCN = true;
		_LoadLastNameTableCN();
		_LoadFirstNameTableCN();
	}
	
	void _InitEN() {
		_bInitEN = true;
		_LoadLastNameTableEN();
	}
	
	void _LoadLastNameTableTW() {		
		_LastNamesTW.Clear();
        TextAsset txtAsset = (TextAsset)Resources.Load("Table/LastNameTable_TW", typeof(TextAsset));
        if (txtAsset != null) {
            // Entries are split on commas and line breaks; a \r\n pair leaves an empty piece,
            // which is skipped.
            string[] names = txtAsset.text.Split(new char[] { ',', '\n', '\r' });
            for (int i = 0; i < names.Length; ++i) {
                if (names[i] == string.Empty)
                    continue;				
				_LastNamesTW.Add(names[i]);
            }
        }
	}
	
	void _LoadFirstNameTableTW() {
		_FirstNamesTW.Clear();
        TextAsset txtAsset = (TextAsset)Resources.Load("Table/FirstNameTable_TW", typeof(TextAsset));
        if (txtAsset != null) {
            string[] names = txtAsset.text.Split(new char[] { ',', '\n', '\r' });
            for (int i = 0; i < names.Length; ++i) {
                if (names[i] == string.Empty)
                    continue;				
				_FirstNamesTW.Add(names[i]);
            }
        }
	}
	
	void _LoadLastNameTableCN() {		
		_LastNamesCN.Clear();
        TextAsset txtAsset = (TextAsset)Resources.Load("Table/LastNameTable_CN", typeof(TextAsset));
        if (txtAsset != null) {
            string[] names = txtAsset.text.Split(new char[] { ',', '\n', '\r' });
            for (int i = 0; i < names.Length; ++i) {
                if (names[i] == string.Empty)
                    continue;				
				_LastNamesCN.Add(names[i]);
            }
        }
	}
	
	void _LoadFirstNameTableCN() {
		_FirstNamesCN.Clear();
        TextAsset txtAsset = (TextAsset)Resources.Load("Table/FirstNameTable_CN", typeof(TextAsset));
        if (txtAsset != null) {
            string[] names = txtAsset.text.Split(new char[] { ',', '\n', '\r' });
            for (int i = 0; i < names.Length; ++i) {
                if (names[i] == string.Empty) {
                    continue;
				}
				_FirstNamesCN.Add(names[i]);
            }
        }
	}
	
	void _LoadLastNameTableEN() {		
		_LastNamesEN.Clear();
        TextAsset txtAsset = (TextAsset)Resources.Load("Table/LastNameTable_EN", typeof(TextAsset));
        if (txtAsset != null) {
            string[] names = txtAsset.text.Split(new char[] { ',', '\n', '\r' });
            for (int i = 0; i < names.Length; ++i) {
				// English last names longer than 10 characters are dropped.
				if ((names[i] == string.Empty) || (names[i].Length > 10))
                    continue;				
				_LastNamesEN.Add(names[i]);
            }
        }
	}
	
	public string GenerateName_TW() {
		if (!_bInitTW) _InitTW ();
		// If either list is empty the name is empty. Random.Range with int bounds excludes the
		// maximum, so each index is within the list.
		if (_LastNamesTW.Count == 0 || _FirstNamesTW.Count == 0) return string.Empty;
		return _LastNamesTW [Random.Range (0, _LastNamesTW.Count)] + _FirstNamesTW [Random.Range (0, _FirstNamesTW.Count)];
	}
	
	public string GenerateName_CN() {
		if (!_bInitCN) _InitCN ();
		if (_LastNamesCN.Count == 0 || _FirstNamesCN.Count == 0) return string.Empty;
		return _LastNamesCN [Random.Range (0, _LastNamesCN.Count)] + _FirstNamesCN [Random.Range (0, _FirstNamesCN.Count)];
	}
	
	public string GenerateName_EN() {
		if (!_bInitEN) _InitEN ();
		if (_LastNamesEN.Count == 0) return string.Empty;
		return _LastNamesEN [Random.Range (0, _LastNamesEN.Count)];
	}
}
