/*
 * Reads and writes game files under Application.persistentDataPath, and callers include the
 * leading slash because paths are joined by plain concatenation. Text is written encrypted through
 * Cipher; on reading, plain JSON is returned as is and anything else is decrypted. Stage clear
 * images are stored as raw PNG bytes at StageClearImg/Pack{pack}/{pack}-{stage}.png.
 */
using System.IO;
using System.Text;
using UnityEngine;

public static class FileUtility {
    // データ（文字列）の書き込み
    public static void WriteFile(string text, string fileName) {
		// A fileName of "/Data/x" becomes persistentDataPath + "/Data/x".
		string path = Application.persistentDataPath + fileName;
		// 暗号化して書き込み（効率が悪いという前提でKB以下の小さなデータだけを対象とする）
		byte[] encryptData = Cipher.Encrypt(text);

		File.WriteAllBytes(path, encryptData);
    }

    // データ（文字列）の読み込み
    public static string ReadFile(string fileName) {
		string path = Application.persistentDataPath + fileName;

        // まだファイルが作られていない場合は空の文字列を返す
        if (File.Exists(path) == false) {
            // Callers get an empty string for data that has never been saved.
            return string.Empty;
        }

        // ファイルを読み込む
        byte[] data = File.ReadAllBytes(path);
		
		// 文字列で保存したデバッグデータとの互換性のため、先頭文字が '{' （JSONのルート）の場合はそのまま返す。
		string temp = Encoding.UTF8.GetString(data);
		// A file whose first decoded character is '{' is taken to be plain JSON text; any other
		// file is treated as ciphertext.
		if (temp[0] == '{') {
			return temp;
		}
		return Cipher.Decrypt(data);
    }

    // データ（文字列）が存在するか
    public static bool Exists(string fileName) {
		return File.Exists(Application.persistentDataPath + fileName);
	}
    // ディレクトリ（フォルダ）が存在するか
    public static bool ExistsDir(string dirName) {
        return Directory.Exists(Application.persistentDataPath + dirName);
	}

	// データ格納用のディレクトリを作成
    public static void CreateDataDir() {
		Directory.CreateDirectory(Application.persistentDataPath + "/Data");
	}

    // ディレクトリ（フォルダ）を作成
    public static void CreateDir(string dirName) {
		Directory.CreateDirectory(Application.persistentDataPath + "/Data/" + dirName);
	}

    // データ（文字列）の削除
    public static void DeleteFile(string fileName) {
		if (Exists(fileName)) {
			string path = Application.persistentDataPath + fileName;
			File.Delete(path);
		}
	}

	// フォルダ（ディレクトリ）の削除
    public static void DeleteDir(string dirName) {
		if (ExistsDir(dirName)) {
			string path = Application.persistentDataPath + dirName;
			// true deletes the directory together with everything inside it.
			Directory.Delete(path, true);
		}
	}

	// 全部削除!(開発者用)
	public static void DeleteAll() {
		Directory.Delete(Application.persistentDataPath + "/Data", true);
		Directory.Delete(Application.persistentDataPath + "/StageClearImg", true);
		// Both trees are wiped and then recreated empty, so later writes find their directories.
		CreateDataDir();
		CreateImgDir();
	}

	//画像データを読み取るファイルをここから作る
	public static void CreateImgDir(){
		Directory.CreateDirectory(Application.persistentDataPath + "/StageClearImg");
	}

	//stagenumberのクリア画像を保存
	public static void WritePNGData(int packNumber, int stagenumber, byte[] data){
		string fileName = packNumber + "-" + stagenumber + ".png";
		string dirPath = Application.persistentDataPath + "/StageClearImg/Pack" + packNumber.ToString();
		if(!ExistsDir(dirPath)){
			Directory.CreateDirectory(dirPath);
		}
		// WriteAllBytes replaces any earlier image of the same pack and stage.
		File.WriteAllBytes(dirPath + "/" + fileName ,data);
	}

	public static byte[] ReadImgData(int packNumber, int stagenumber){
		string path = "/StageClearImg/Pack" + packNumber + "/" + packNumber + "-" + stagenumber +".png";
        FileStream fileStream = new FileStream(Application.persistentDataPath + path, FileMode.Open, FileAccess.Read);
        BinaryReader bin = new BinaryReader(fileStream);
        // Reads the whole file into a single array.
        byte[] values = bin.ReadBytes((int)bin.BaseStream.Length);
        bin.Close();
		return values;
	}

	public static bool ExistImageData(int packNumber, int stagenumber){
		// Builds the same path that ReadImgData opens.
		string path = "/StageClearImg/Pack" + packNumber + "/" + packNumber + "-" + stagenumber +".png";
		return File.Exists(Application.persistentDataPath + path);
	}
}
