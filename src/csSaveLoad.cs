using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Saves the player's data as SaveStructure.GameItems in an XML file under
/// Application.persistentDataPath, and loads it back.
/// </summary>
public class csSaveLoad {

	private string FileName = "GameData.xml";

	private string FilePath(){
		return Path.Combine(Application.persistentDataPath, FileName);
	}

	public void CreateXML(csUserData userdata){
		Directory.CreateDirectory(Application.persistentDataPath);
		XmlSerializer serializer = new XmlSerializer(typeof(SaveStructure.GameItems));
		using(StreamWriter writer = new StreamWriter(FilePath())){
			serializer.Serialize(writer, new SaveStructure.GameItems(userdata));
		}
	}

	/// <summary>
	/// With no file yet this is a new player's data; a file that cannot be read gives data with
	/// fValiable false.
	/// </summary>
	public csUserData LoadXML(){
		csUserData result = new csUserData();
		if(File.Exists(FilePath())){
			try{
				XmlSerializer serializer = new XmlSerializer(typeof(SaveStructure.GameItems));
				using(StreamReader reader = new StreamReader(FilePath())){
					result = ((SaveStructure.GameItems)serializer.Deserialize(reader)).GetUserData();
				}
			}catch(Exception){
				result.fValiable = false;
				return result;
			}
		}
		result.fValiable = true;
		return result;
	}
}
