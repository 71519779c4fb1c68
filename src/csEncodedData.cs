using System;
using System.Text;

/// <summary>
/// Encodes one string of the save file, and decodes it back: the UTF-8 bytes as base 64.
/// </summary>
public class csEncodedData {

	private string originData;
	private string encodedData;

	public csEncodedData(string origin, string encoded){
		originData = origin;
		encodedData = encoded;
	}

	public string GetEncodedData(){
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(originData));
	}

	public string GetOriginData(){
		return Encoding.UTF8.GetString(Convert.FromBase64String(encodedData));
	}
}
