/*
 * Holds the saved player state: currency, level unlocks, completions, per-level scores, settings,
 * roulette timing, buff counts and owned skins. ToBytes and FromBytes convert it to and from a
 * byte array with BinaryFormatter. While reading, a nested binder resolves each type named in the
 * stream and throws SerializationException for any type outside the fixed set used by these
 * fields, which makes FromBytes fail on such data.
 */
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

// ReSharper disable once CheckNamespace
[System.Serializable]
public class GameData {
	public int Currency;
    public bool askForAds;
    public int mobileControlType;
	public List<int> levelsUnlockedList = new List<int>();
	public List<int> levelsCompletedList = new List<int>();
	
	/// <summary>
	/// These initializers give a new save one level skip, ads on, cloud use on, the first-launch
	/// flag set and a speed setting of 3.
	/// </summary>
	public int levelSkips = 1;
	public bool showAdds = true;
	public bool useGoogleCloud = true;
	public bool firstLaunch = true;
	public int GMSpeed = 3;

	/// <summary>
	/// Each dictionary is keyed by level number.
	/// </summary>
	public Dictionary<int, int> levelsCheat = new Dictionary<int, int>();
	public Dictionary<int, int> levelsTime = new Dictionary<int, int>();
	public Dictionary<int, int> levelsStarsDict = new Dictionary<int, int>();
    public Dictionary<int, int> levelsScoreDict = new Dictionary<int, int>();

	//app settings
	public float MusicVolume;
	public float SoundVolume;
	public int language;

	//roullet parameters
	public System.DateTime nextSpinDate;
	public int spinCost;

	//buffs
	public int ressurectionBuffsAmount;
	public int moveSpeedBuffsAmount;
	public int destroyCellBuffsAmount;
	public int teleportBuffsAmount;
	
	//skins
	public List<int> skinsAvialibleList = new List<int>();

	public static byte[] ToBytes(GameData data) {
		BinaryFormatter bf = new BinaryFormatter();
		using(MemoryStream ms = new MemoryStream()) {
			bf.Serialize(ms, data);
			return ms.ToArray();
		}
	}
	
	public static GameData FromBytes(byte[] data) {
		using(MemoryStream ms = new MemoryStream()){
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new GameDataBinder();
			// The stream is filled and then rewound to position 0, because Deserialize reads from
			// the current position and would otherwise start at the end.
			ms.Write(data, 0, data.Length);
			ms.Seek(0, SeekOrigin.Begin);
			return (GameData)bf.Deserialize(ms);
		}
	}

	//only the types that make up the save data may be read back
	private sealed class GameDataBinder : SerializationBinder {
		public override System.Type BindToType(string assemblyName, string typeName) {
			// The first lookup uses the assembly-qualified name from the stream. If that assembly
			// cannot be resolved, the bare type name is looked up in the assembly that defines
			// GameData.
			System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
			if(type == null){
				type = typeof(GameData).Assembly.GetType(typeName);
			}
			if(type != null && IsAllowed(type)){
				return type;
			}
			throw new SerializationException("Unexpected type in game data: " + typeName);
		}

		private static bool IsAllowed(System.Type type) {
			if(type.IsArray){
				// An array is allowed only when its element type is allowed, checked recursively.
				return IsAllowed(type.GetElementType());
			}
			if(type == typeof(GameData) || type.IsPrimitive || type == typeof(string) || type == typeof(System.DateTime)){
				return true;
			}
			// Apart from GameData, primitives, string and DateTime, a type is accepted only if it
			// comes from the core library's System.Collections.Generic namespace.
			if(type.Assembly != typeof(object).Assembly || type.Namespace != "System.Collections.Generic"){
				return false;
			}
			if(type.IsGenericType){
				System.Type definition = type.GetGenericTypeDefinition();
				// Only the closed List, Dictionary and KeyValuePair types used by the fields pass
				// here. Any other generic type falls through to the name check.
				if(definition == typeof(List<>) || definition == typeof(Dictionary<,>) || definition == typeof(KeyValuePair<,>)){
					return true;
				}
			}
			// This admits the comparer types that Dictionary serializes along with its entries.
			return type.Name.Contains("Comparer");
		}
	}
	
}
