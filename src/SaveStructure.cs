/*
 * Converts a csUserData to and from GameItems, a serializable set of nine strings, each produced
 * by csEncodedData. Name and password go into DataPrefix and DataSuffix, and scores and health are
 * written as numbers. Two groups of small integer fields are packed in base 20 into single ints
 * (Data3 and Data7), and GetUserData unpacks them in reverse order. GameItems implements
 * ISerializable, so its serialization constructor must read the same nine keys that GetObjectData
 * writes. The outer SaveStructure writes no data.
 */
using UnityEngine;
using System.Globalization;
using System.Runtime.Serialization;

[System.Serializable]
public class SaveStructure : ISerializable
{
    public SaveStructure()
    {
    }
    
    /// <summary>
    /// Adds nothing to info, so a serialized SaveStructure carries no values.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
    }
    
    /// <summary>
    /// Player data stored as encoded strings; each numeric value goes through ToString before
    /// encoding, floats in the invariant format so a save reads the same under any locale.
    /// </summary>
    [System.Serializable]
    public class GameItems : ISerializable
    {
        /// <summary>
        /// Six licence kinds with the default values 0 through 5.
        /// </summary>
        public enum LicenceType
        {
            AdType,
            NoType,
            ExType,
            BiType,
            AmType,
            ProType,
        }
        
        /// <summary>
        /// DataPrefix holds the encoded name and DataSuffix the encoded password.
        /// </summary>
        public string DataPrefix;
        public string DataSuffix;
        
        /// <summary>
        /// Data1 holds Score, Data2 Health, Data3 the first packed ints, Data4 RemainScore, Data5
        /// CurrentScore, Data6 LastUpdateScore and Data7 the second packed ints.
        /// </summary>
        public string Data1;
        public string Data2;
        public string Data3;
        public string Data4;
        public string Data5;
        public string Data6;
        public string Data7;
        
        public GameItems()
        {
            DataPrefix = string.Empty;
            DataSuffix = string.Empty;
            
            Data1 = string.Empty;
            Data2 = string.Empty;
            Data3 = string.Empty;
            Data4 = string.Empty;
            Data5 = string.Empty;
            Data6 = string.Empty;
            Data7 = string.Empty;
            
        }
        
        public GameItems(csUserData userdata)
        {
            
            // Encoding builds csEncodedData with the plain value first and an empty second
            // argument; decoding does the reverse.
            csEncodedData myData = new csEncodedData(userdata.Name, string.Empty);
            DataPrefix = myData.GetEncodedData();
            
            myData = new csEncodedData(userdata.Password, string.Empty);
            DataSuffix = myData.GetEncodedData();
            
            myData = new csEncodedData(userdata.Score.ToString(CultureInfo.InvariantCulture), string.Empty);
            Data1 = myData.GetEncodedData();
            
            myData = new csEncodedData(userdata.Health.ToString(CultureInfo.InvariantCulture), string.Empty);
            Data2 = myData.GetEncodedData();
            
            // Packs five fields in base 20, with Reserve1 highest. Example: Reserve1 0, LevelMark
            // 3, BusType 2, Licence 1 and BlackMarks 4 give 3*8000 + 2*400 + 1*20 + 4 = 24824.
            // Each field must be 0 to 19 to come back unchanged.
            int lastdata = userdata.Reserve1;
            lastdata = (lastdata * 20) + userdata.LevelMark;
            lastdata = (lastdata * 20) + userdata.BusType;
            lastdata = (lastdata * 20) + userdata.Licence;
            lastdata = (lastdata * 20) + userdata.BlackMarks;
            
            // The packed int is written with a plain ToString.
            myData = new csEncodedData(lastdata.ToString(), string.Empty);
            Data3 = myData.GetEncodedData();
            
            myData = new csEncodedData(userdata.RemainScore.ToString(CultureInfo.InvariantCulture), string.Empty);
            Data4 = myData.GetEncodedData();
            
            myData = new csEncodedData(userdata.CurrentScore.ToString(CultureInfo.InvariantCulture), string.Empty);
            Data5 = myData.GetEncodedData();
            
            myData = new csEncodedData(userdata.LastUpdateScore.ToString(CultureInfo.InvariantCulture), string.Empty);
            Data6 = myData.GetEncodedData();
            
            // Packs four fields the same way: RemainBlackMarks*8000 + LastUpdateLicence*400 +
            // LastMaxLicence*20 + LastExperience.
            lastdata = userdata.RemainBlackMarks;
            lastdata = (lastdata * 20) + userdata.LastUpdateLicence;
            lastdata = (lastdata * 20) + userdata.LastMaxLicence;
            lastdata = (lastdata * 20) + userdata.LastExperience;
            
            myData = new csEncodedData(lastdata.ToString(), string.Empty);
            Data7 = myData.GetEncodedData();
        }
        
        
        /// <summary>
        /// Deserialization constructor; GetValue throws SerializationException if any of the nine
        /// keys is missing.
        /// </summary>
        public GameItems(SerializationInfo info, StreamingContext ctxt)
        {
            DataPrefix = (string) info.GetValue("DataPrefix", typeof(string));
            DataSuffix = (string) info.GetValue("DataSuffix", typeof(string));
            
            Data1 = (string) info.GetValue("Data1", typeof(string));
            Data2 = (string) info.GetValue("Data2", typeof(string));
            Data3 = (string) info.GetValue("Data3", typeof(string));
            Data4 = (string) info.GetValue("Data4", typeof(string));
            Data5 = (string) info.GetValue("Data5", typeof(string));
            Data6 = (string) info.GetValue("Data6", typeof(string));
            Data7 = (string) info.GetValue("Data7", typeof(string));
        }
        
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("DataPrefix", DataPrefix);
            info.AddValue("DataSuffix", DataSuffix);
            
            info.AddValue("Data1", Data1);
            info.AddValue("Data2", Data2);
            info.AddValue("Data3", Data3);
            info.AddValue("Data4", Data4);
            info.AddValue("Data5", Data5);
            info.AddValue("Data6", Data6);
            info.AddValue("Data7", Data7);
        }
        
        /// <summary>
        /// Reverses the encoding. A float is read in the invariant format, or else in the device's
        /// own, as older saves wrote it. Any field that fails to parse becomes 0 instead of throwing.
        /// </summary>
        public csUserData GetUserData()
        {
            csUserData result = new csUserData();
            
            //Retrieve User Name & Password
            csEncodedData myData = new csEncodedData(string.Empty, DataPrefix);
            // Decoding passes the stored string as the second argument and reads GetOriginData.
            result.Name = myData.GetOriginData();
            myData = new csEncodedData(string.Empty, DataSuffix);
            result.Password = myData.GetOriginData();
            
            //Retrieve Data1
            myData = new csEncodedData(string.Empty, Data1);
            string tempstr = myData.GetOriginData();
            float fresult = 0f;
            // Example: "12.5" parses on the first try, while "12,5" from a comma-decimal device
            // fails the invariant parse and succeeds on the second, culture-specific one.
            if(!float.TryParse(tempstr, NumberStyles.Float, CultureInfo.InvariantCulture, out fresult) && !float.TryParse(tempstr, out fresult))
            {
                fresult = 0f;
            }
            result.Score = fresult;
            
            //Retrieve Data2
            myData = new csEncodedData(string.Empty, Data2);
            tempstr = myData.GetOriginData();
            fresult = 0f;
            if(!float.TryParse(tempstr, NumberStyles.Float, CultureInfo.InvariantCulture, out fresult) && !float.TryParse(tempstr, out fresult))
            {
                fresult = 0f;
            }
            result.Health = fresult;
            
            //Retrieve Data3
            myData = new csEncodedData(string.Empty, Data3);
            tempstr = myData.GetOriginData();
            int tempint = 0;
            if(!int.TryParse(tempstr, out tempint))
            {
                tempint = 0;
            }
            // Unpacks from the lowest digit up. Example: 24824 % 20 = 4 for BlackMarks,
            // (24824-4)/20 = 1241 and 1241 % 20 = 1 for Licence, 62 % 20 = 2 for BusType, 3 for
            // LevelMark and 0 for Reserve1.
            result.BlackMarks = tempint % 20;
            tempint = (tempint - result.BlackMarks) / 20;
            result.Licence = tempint % 20;
            tempint = (tempint - result.Licence) / 20;
            result.BusType = tempint % 20;
            tempint = (tempint - result.BusType) / 20;
            result.LevelMark = tempint % 20;
            tempint = (tempint - result.LevelMark) / 20;
            result.Reserve1 = tempint % 20;
            
            //Retrieve Data4
            myData = new csEncodedData(string.Empty, Data4);
            tempstr = myData.GetOriginData();
            fresult = 0f;
            if(!float.TryParse(tempstr, NumberStyles.Float, CultureInfo.InvariantCulture, out fresult) && !float.TryParse(tempstr, out fresult))
            {
                fresult = 0f;
            }
            result.RemainScore = fresult;
            
            myData = new csEncodedData(string.Empty, Data5);
            tempstr = myData.GetOriginData();
            // CurrentScore is parsed as a double, with the same invariant-then-local fallback.
            double dresult = 0;
            if(!double.TryParse(tempstr, NumberStyles.Float, CultureInfo.InvariantCulture, out dresult) && !double.TryParse(tempstr, out dresult))
            {
                dresult = 0;
            }
            result.CurrentScore = dresult;
            
            myData = new csEncodedData(string.Empty, Data6);
            tempstr = myData.GetOriginData();
            fresult = 0f;
            if(!float.TryParse(tempstr, NumberStyles.Float, CultureInfo.InvariantCulture, out fresult) && !float.TryParse(tempstr, out fresult))
            {
                fresult = 0f;
            }
            result.LastUpdateScore = fresult;
            
            myData = new csEncodedData(string.Empty, Data7);
            tempstr = myData.GetOriginData();
            tempint = 0;
            if(!int.TryParse(tempstr, out tempint))
            {
                tempint = 0;
            }
            
            // Same base-20 unpacking for Data7, from LastExperience up to RemainBlackMarks.
            result.LastExperience = tempint % 20;
            tempint = (tempint - result.LastExperience) / 20;
            result.LastMaxLicence = tempint % 20;
            tempint = (tempint - result.LastMaxLicence) / 20;
            result.LastUpdateLicence = tempint % 20;
            tempint = (tempint - result.LastUpdateLicence) / 20;
            result.RemainBlackMarks = tempint % 20;
            
            return result;
        }

}
}
