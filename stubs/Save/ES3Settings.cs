// Stand-in for the save library (Easy Save 3): where and how a save file is kept.
public class ES3Settings
{
	public ES3.Location location;
	public ES3.Directory directory;
	public string path = "SaveFile.es3";
	public string encryptionPassword;

	public ES3Settings(ES3.EncryptionType encryptionType, string encryptionPassword)
	{
		this.encryptionPassword = encryptionPassword;
	}
}
