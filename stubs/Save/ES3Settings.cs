// Stand-in for the save library (Easy Save 3): where and how a save file is kept.
public class ES3Settings
{
	public ES3.Location location = ES3.Location.File;
	public ES3.Directory directory = ES3.Directory.PersistentDataPath;
	public string path = "SaveFile.es3";
	public ES3.EncryptionType encryptionType = ES3.EncryptionType.None;
	public string encryptionPassword = "password";

	public ES3Settings()
	{
	}

	public ES3Settings(ES3.EncryptionType encryptionType, string encryptionPassword)
	{
		this.encryptionType = encryptionType;
		this.encryptionPassword = encryptionPassword;
	}
}
