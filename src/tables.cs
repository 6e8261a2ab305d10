/*
 * Keeps the table records, the background textures and the saved table layouts, and turns each
 * into a delimited string and back. tableList maps table numbers to a name and a texture key.
 * textures maps those keys to lazily loaded images. savedTables maps a name to a dice string and a
 * texture key. loadBGs must run before setTableBG or setActiveTable, since those index textures,
 * and loadTablesState fills tableList.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

public class tables
{
	private Dictionary<string, string[]> tableTexturesList;
	private Dictionary<string, texture> textures;
	public static Dictionary<int, table> tableList = new Dictionary<int, table> ();
	public static Dictionary<string, string[]> savedTables = new Dictionary<string, string[]>();

	private GameObject plane;


	public tables () 
	{
		// Default backgrounds: type "i" entries hold a resource path, and type "c" entries hold an
		// r;g;b tint.
		tableTexturesList = new Dictionary<string, string[]>()
		{
			{"1",new string[]{"textures/bg/bg1", "i"}},
			{"2",new string[]{"textures/bg/bg2", "i"}},
			{"3",new string[]{"textures/bg/bg3", "i"}},
			{"4",new string[]{"textures/bg/bg4", "i"}},
			{"5",new string[]{"textures/bg/bg5", "i"}},
			{"6",new string[]{"textures/bg/bg6", "i"}},
			{"7",new string[]{"textures/bg/bg7", "i"}},
			{"8",new string[]{"textures/bg/bg8", "i"}},
			{"9",new string[]{"textures/bg/bg9", "i"}},
			{"21",new string[]{"0.55;0;0", "c"}},
			{"22",new string[]{"0.86;0.43;0", "c"}},
			{"23",new string[]{"0.86;0.86;0", "c"}},
			{"24",new string[]{"0.06;0.55;0", "c"}},
			{"25",new string[]{"0;0.55;0.55", "c"}},
			{"26",new string[]{"0;0.17;0.55", "c"}},
			{"27",new string[]{"0.41;0;0.55", "c"}},
			{"28",new string[]{"1;1;1", "c"}},
			{"29",new string[]{"0.24;0.24;0.24", "c"}}			
		};
		textures = new Dictionary<string, texture>();
		plane = GameObject.Find("/Plane");
	}

	public void setActiveTable (int tableNum)
	{
		demo.table = tableNum;
		setTableBG(tableList[tableNum].textureName);
	}

	/// <summary>
	/// Tables 1 to 7, each named after its number and using the texture key of the same number.
	/// </summary>
	void loadDefaultTables ()
	{
		for(int i=1; i<8; i++)
		{
			tableList.Add(i, new table(""+i, ""+i));
		}
	}

	/// <summary>
	/// textures.Add throws on a key already present, so this expects textures not to hold the
	/// default keys yet, as after construction.
	/// </summary>
	void loadDefaultTextures()
	{
		foreach (KeyValuePair<string, string[]> t in tableTexturesList)
		{
			// Colour entries share one white image and tint it via _Color. The r;g;b values are
			// parsed with a dot as the decimal separator, whatever the device's culture.
			if(t.Value[1] == "c")
			{
				string[] rgb = t.Value[0].Split(';');
				textures.Add(t.Key, new texture("c", "textures/bg/white"));
				textures[t.Key].color = new Color(float.Parse(rgb[0], CultureInfo.InvariantCulture),float.Parse(rgb[1], CultureInfo.InvariantCulture),float.Parse(rgb[2], CultureInfo.InvariantCulture));
			} 
			if(t.Value[1] == "i")
			{
				textures.Add(t.Key, new texture("i", t.Value[0]));
			}
		}
	}

	/// <summary>
	/// Format is key;name;texture joined by |, which loadTablesState reads back. Example:
	/// "1;1;3|2;2;21".
	/// </summary>
	public string getTablesState()
	{
		List<string> tt = new List<string>();
		foreach(KeyValuePair<int, table> t in tableList)
		{
			tt.Add(t.Key + ";" + t.Value.tableName + ";" + t.Value.textureName);
		}
		return string.Join("|", tt.ToArray());
	}

	/// <summary>
	/// Split always yields at least one element, so an empty string gives [""] and falls back to
	/// the defaults with table 1 active. Otherwise each entry replaces any table with the same
	/// number.
	/// </summary>
	public void loadTablesState(string tablesState)
	{
		string[] tt = tablesState.Split('|');
		if(tt.Length == 0 || tt[0] == string.Empty)
		{
			loadDefaultTables();
			setActiveTable(1);
			return;
		}
		for(int i=0; i<tt.Length; i++)
		{
			string[] t = tt[i].Split(';');
			if(tableList.ContainsKey(int.Parse(t[0]))) {
				tableList.Remove(int.Parse(t[0]));
			}
			tableList.Add(int.Parse(t[0]), new table(t[1], t[2]));
		}
	}

	/// <summary>
	/// Sets the texture and its tint on the plane's material, with white for image entries. It then
	/// asks Unity to free unreferenced assets and records the key on the active table.
	/// </summary>
	public void setTableBG (string tName)
	{
		plane.renderer.material.mainTexture = null;
		plane.renderer.material.SetTexture("_MainTex", textures[tName].getTexture());
		plane.renderer.material.SetColor("_Color", textures[tName].color);
		Resources.UnloadUnusedAssets();
		
		tableList[demo.table].textureName = tName;
	}

	//custom texture methods section
	public bool addNewBG (string tName, string pathTXT)
	{
		// An existing key keeps its first path; the background is switched either way.
		if(!textures.ContainsKey(tName)) {
			textures.Add(tName, new texture("custom", pathTXT));
		}
		setTableBG(tName);
		return true;
	}

	/// <summary>
	/// The name must exist, since the indexer throws on a missing key.
	/// </summary>
	public bool deleteBG (string textureName)
	{
		textures[textureName].txt = null;
		textures.Remove(textureName);
		return true;
	}

	/// <summary>
	/// Only custom entries are written; the defaults are rebuilt by loadDefaultTextures.
	/// </summary>
	public string getBGs ()
	{
		List<string> bgs = new List<string>();		
		foreach(KeyValuePair<string, texture>  bg in textures)
		{
			if(bg.Value.type == "custom")
			{
				bgs.Add(bg.Key + ";" + bg.Value.path);
			}
		}
		return string.Join("|", bgs.ToArray());
	} 

	public void loadBGs (string BGs)
	{		
		loadDefaultTextures();
		string[] bgs = BGs.Split('|');
		if(bgs.Length == 0 || bgs[0] == string.Empty)
		{	
			return;
		}		
		for(int i=0; i<bgs.Length; i++)
		{
			string[] b = bgs[i].Split(';');
			if(!textures.ContainsKey(b[0])) {
				textures.Add(b[0], new texture("custom", b[1]));
			}
		}
	}

	//saved tables section
	public void loadSavedTables (string sTables)
	{
		// Entries are split on @ and their fields on #. Reading stops at the first entry without
		// exactly three fields, keeping those before it, so an empty string adds nothing.
		string[] sts = sTables.Split('@');
		for(int i=0; i<sts.Length; i++)
		{
			string[] st = sts[i].Split('#');
			if(st.Length != 3)
			{
				return;
			}
			if(savedTables.ContainsKey(st[0]))
			{
				savedTables[st[0]] = new string[]{st[1], st[2]};
			} else
			{
				savedTables.Add(st[0], new string[]{st[1], st[2]});
			}
		}
	}

	public void removeSavedTable (string tableName)
	{
		savedTables.Remove(tableName);
	}

	/// <summary>
	/// Dictionary.Add throws if the name exists, unlike the Save button in shtorka2, which
	/// overwrites.
	/// </summary>
	public void addSavedTable (string tableName, string[] tableState)
	{
		savedTables.Add(tableName, tableState);
	}

	public static string[] getSavedTable (string tableName)
	{
		return savedTables[tableName];
	}

	public string getSavedTables ()
	{
		List<string> sTables = new List<string>();
		foreach(KeyValuePair<string, string[]> St in savedTables)
		{
			sTables.Add(St.Key + "#" + St.Value[0] + "#" + St.Value[1]);
		}
		return string.Join("@", sTables.ToArray());
	}
}

public class texture
{
	public Texture txt;
	public string type;
	public string path;
	public Color color = Color.white;

	private static Dictionary<string, int> bp;
	
	public texture (string type, string path)
	{
		this.path = path;
		this.type = type;
	}
	
	/// <summary>
	/// Loads on the first call and caches the result in txt; deleteBG clears txt before removing
	/// the entry.
	/// </summary>
	public Texture getTexture()
	{
		if(txt == null)
		{
			switch(type)
			{
				case "i":
					txt = Resources.Load(path) as Texture;
					break;
				case "c":
					txt = Resources.Load(path) as Texture;
					break;
				case "custom":
					// The custom path is read as a local file through WWW, waited for. Each
					// www.texture is a new copy, so the stored one is the one compressed.
					WWW www = new WWW("file://"+path);
					while(!www.isDone) {}
					txt = www.texture;
					(txt as Texture2D).Compress(true);
					www.Dispose();
					break;
			}
		}
		return txt;
	}
}

public class table
{
	public string tableName;
	public string textureName;
	public table(string tableName, string textureName)
	{
		this.tableName = tableName;
		this.textureName = textureName;
	}
}
