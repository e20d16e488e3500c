using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

/// <summary>
/// Every item of the game, read from Resources "ItemList" (xml). An item's index is its ID. Each
/// item holds Icon, Name, Description, Rarity, IconTex and the PlayerStats fields it changes.
/// </summary>
public static class ItemList
{
	static List<Dictionary<string, object>> _Items;

	public static List<Dictionary<string, object>> Items
	{
		get
		{
			if (_Items == null)
				InitItemList();
			return _Items;
		}
	}

	// What a corrupt item can change, and by how much.
	static string[] CorruptStats = { "Damage", "FireRate", "ShotSpeed", "CritChance", "MoveSpeed", "AirControl" };
	static float[] CorruptAmounts = { 0.8f, 0.5f, 0.5f, 15f, 4f, 0.4f };

	public static void InitItemList()
	{
		XmlDocument _Xml = new XmlDocument();
		_Xml.LoadXml(((TextAsset)Resources.Load("ItemList")).text);

		List<Dictionary<string, object>> _List = new List<Dictionary<string, object>>();
		foreach (XmlNode _Node in _Xml.DocumentElement.ChildNodes)
		{
			if (_Node.NodeType != XmlNodeType.Element)
				continue;

			Dictionary<string, object> _Item = new Dictionary<string, object>();
			foreach (XmlAttribute _Attribute in _Node.Attributes)
				_Item.Add(_Attribute.Name, ReadValue(_Attribute.Name, _Attribute.Value));

			Texture _IconTex = Resources.Load("Textures/Items/" + (string)_Item["Icon"]) as Texture;
			if (_IconTex == null)
			{
				_IconTex = new Texture2D(32, 32);
				_IconTex.name = (string)_Item["Icon"];
			}
			_Item.Add("IconTex", _IconTex);
			_List.Add(_Item);
		}
		_Items = _List;
	}

	/// <summary>
	/// Rarity is an int; a PlayerStats field name takes that field's type; the rest stay text.
	/// </summary>
	static object ReadValue(string _Name, string _Value)
	{
		if (_Name == "Rarity")
			return int.Parse(_Value);

		FieldInfo _Field = typeof(PlayerStats).GetField(_Name);
		if (_Field == null)
			return _Value;
		if (_Field.FieldType == typeof(float))
			return float.Parse(_Value, CultureInfo.InvariantCulture);
		if (_Field.FieldType == typeof(bool))
			return bool.Parse(_Value);
		if (_Field.FieldType == typeof(int))
			return int.Parse(_Value);
		return _Value;
	}

	public static int ItemNameToID(string _Icon)
	{
		for (int i = 0; i < Items.Count; i++)
			if ((string)Items[i]["Icon"] == _Icon)
				return i;
		return -1;
	}

	/// <summary>
	/// The item's name.
	/// </summary>
	public static string GetStatText(int _ItemID, float _Alpha)
	{
		return (string)Items[_ItemID]["Name"];
	}

	/// <summary>
	/// The item's description.
	/// </summary>
	public static string GetStatText(int _ItemID, float _AlphaName, float _AlphaDescription)
	{
		return (string)Items[_ItemID]["Description"];
	}

	/// <summary>
	/// The items CorruptData_1..3 take their stats from the room seeds "CorruptData_1".."_3", so
	/// every client gets the same ones. The master rolls the seeds that are missing.
	/// </summary>
	public static void SetCorruptItems()
	{
		ExitGames.Client.Photon.Hashtable _NewSeeds = new ExitGames.Client.Photon.Hashtable();
		for (int n = 1; n <= 3; n++)
		{
			string _Key = "CorruptData_" + n;
			int _ItemID = ItemNameToID(_Key);

			if (!PhotonNetwork.room.CustomProperties.ContainsKey(_Key))
			{
				if (PhotonNetwork.isMasterClient)
					_NewSeeds.Add(_Key, new System.Random().Next(1, 99999));
				continue;
			}

			int _Seed = (int)PhotonNetwork.room.CustomProperties[_Key];
			Dictionary<string, object> _Item = Items[_ItemID];
			if (_Item.ContainsKey("Seed") && (int)_Item["Seed"] == _Seed)
				continue;

			foreach (string _Stat in CorruptStats)
				_Item.Remove(_Stat);

			int _Up = _Seed % CorruptStats.Length;
			int _Down = (_Up + 1 + (_Seed / CorruptStats.Length) % (CorruptStats.Length - 1)) % CorruptStats.Length;
			_Item[CorruptStats[_Up]] = CorruptAmounts[_Up];
			_Item[CorruptStats[_Down]] = -CorruptAmounts[_Down] * 0.5f;
			_Item["Seed"] = _Seed;
			_Item["Description"] = "Corrupted data: " + CorruptStats[_Up] + " +" + CorruptAmounts[_Up].ToString(CultureInfo.InvariantCulture)
				+ ", " + CorruptStats[_Down] + " -" + (CorruptAmounts[_Down] * 0.5f).ToString(CultureInfo.InvariantCulture);
		}
		if (_NewSeeds.Count > 0)
			PhotonNetwork.room.SetCustomProperties(_NewSeeds);
	}
}
