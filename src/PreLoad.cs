/*
 * Downloads the game's asset bundles into persistent storage before the first level loads, resumes
 * partial files and installs the bundles into Unity's cache. Awake does one of three things: hands
 * off to the update path, loads level 1 when every file is complete, or shows the install screen.
 * startDownload then opens a raw HTTP socket, and Update streams the body into a file one buffer
 * per frame, moving on through nextDownload or nextUpdate until noMoreFilesToDownload. The
 * VERSION, per-asset and CACHE PlayerPrefs keys carry progress between launches, while
 * currentDownload, received, offset and the open streams are shared by startDownload, Update and
 * the pause and exit handlers.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Text;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class PreLoad : MonoBehaviour {
	
	//First use array, in case we merge some assets in the future
	public string [] assetToDownload;
	
	private string localPath;
	
	private int totalAssets = 0;
	/// <summary>
	/// Expected byte size of each entry in assetToDownload, at the same index; Awake sums them into
	/// totalSize.
	/// </summary>
	public int [] assetSize;
	
	private int totalDownloads = 0;
	private int currentDownload = 0;
	private int totalSize = 0; // in bytes
	private int currentTotalSize = 0; // in bytes
	private AudioSource backgroundMusic;
	
	public AudioClip downloadCompletedSFX;
	
	//Text scripts
	public SpriteText topText;
	public UIProgressBar progressBar;
	public UIProgressBar totalProgressBar;
	public UIButton installButton;
	public SpriteText bottomText;
	public SpriteText partialText;
	public SpriteText totalText;
	public UIButton startButton;
	public SpriteText partialDownload;
	public SpriteText totalDownload;
	public UIButton pauseButton;
	public UIButton exitButton;
	public AudioClip SFXClick;
	
	public string gameBundleVersion = "1.3"; //Make sure is the same as the application version
	private string textureCompressionStr = "genbuild";
	public int bufferLength = 256960;
	private string host = "gamedata.example";
	private string query;
	private string uri;
	
	//HTTP connection data
	private int contentLength = 0;
	/// <summary>
	/// Bytes of the body read on this connection; for a resumed file startDownload moves the
	/// existing length into offset, so per-file progress is received plus offset.
	/// </summary>
	private int received = 0;
	private int read = 0;
	private int offset = 0;
	private NetworkStream networkStream;
	private FileStream fileStream;
	private Socket client;
	private Vector3 transformPosition;
	
	//Update game variables
	private string [] updateAssetName;
	/// <summary>
	/// Filled index by index from VERSION.txt in getFileVersion, and read in place of assetSize
	/// while gameToUpdate is true.
	/// </summary>
	private int [] updateAssetSize;
	private int [] updateAssetVersion;
	private bool gameToUpdate = false;
	public static int gameVersion = 10; //increase to force game update
	
	//Language strings
	//Spanish text
	public string [] spanishText;
	
	//English text
	public string [] englishText;
	
	//German text
	public string [] germanText;

	/// <summary>
	/// Set once any bytes arrive for the current file, so a file is recorded in PlayerPrefs only if
	/// this connection wrote to it.
	/// </summary>
	private bool dataDownloaded = false;

	/// <summary>
	/// Any storage state other than "mounted" counts as busy; if the Java call throws, the card is
	/// treated as available.
	/// </summary>
	public static bool sdcardBusy(){
		//Check if SD card is not busy, unmount, etc.
		try{
			AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment");
			string state = environment.CallStatic<string>("getExternalStorageState");
			
			if(state!="mounted"){
				return true;
			}
			return false;
		}catch(System.Exception e){
			Debug.Log(e);
			return false;
		}
	}
	
	IEnumerator cleaningCache() {
		// CleanCache is called only once Caching reports ready, polling once per frame.
		while (!Caching.ready) {
			yield return null;
		}
		Caching.CleanCache();
	}
	
	/// <summary>
	/// Starts the coroutine by name, so the string must match cleaningCache exactly.
	/// </summary>
	void cleanCache(){
		//Delete cached ASSETBUNDLES
		StartCoroutine("cleaningCache");
	}
	
	// Use this for initialization
	void Awake(){
		// Keeps Update from running until startDownload has opened the socket and file that it
		// reads and writes.
		this.enabled = false;
		
		//Check language
		GameManager.Lang = GameManager.checkLanguage();
		setTopText(13, null);
		
		//Check if SD card is busy
		if(!Application.isEditor && sdcardBusy()){
			setTopText(1, null);
			exitButton.Hide(false);
			return;
		}
		
		localPath = Application.persistentDataPath;
		
		// assetSize must have at least as many entries as assetToDownload.
		totalAssets = assetToDownload.Length;
		for(int i=0;i<totalAssets;i++){
			totalSize += assetSize[i];
		}
		
		// A stored version lower than gameVersion sends the launch down the update path and skips
		// the resume scan below; a missing key is treated as a fresh install and records the
		// current version.
		if(PlayerPrefs.HasKey("VERSION")){
			float version = PlayerPrefs.GetInt("VERSION");
			if(version<gameVersion){ // size, media updates
				//DOWNLOAD UPDATE
				cleanCache();
				updateGame();
				return;
			}
		}else{
			writeGameVersion();
		}

		//Check if user killed the progress install the last time it was opened
		for(int i=0;i<totalAssets;i++){
			
			// Walks the assets in order and stops at the first one that is missing or short, so
			// currentDownload ends on it and every earlier file is complete. A short file sets the
			// bar, e.g. 3,000 of 12,000 bytes shows 0.25.
			string path = localPath+"/"+assetToDownload[i];
			
			//If the file with that name was downloaded previously, jump to the next
			if(PlayerPrefs.HasKey(assetToDownload[i])){
				//check if the file exists
				if(File.Exists(path)){
					//check if the file is complete
					FileInfo fi = new FileInfo(path);
					int _size = (int)fi.Length;
					currentTotalSize += _size;
					
					if(_size==assetSize[i]){
						currentDownload++;
						totalDownloads++;
					}else{
						progressBar.Value = (float)_size/assetSize[i];
						received = _size;
						break;
					}
				}else{
					break;
				}
			}else{
				// A full-size file with no PlayerPrefs key is adopted and recorded under the
				// current gameVersion.
				if(File.Exists(path)){
					FileInfo fi = new FileInfo(path);
					int _size = (int)fi.Length;
					currentTotalSize += _size;
					
					if(_size==assetSize[i]){
						PlayerPrefs.SetInt(assetToDownload[i], gameVersion);
						PlayerPrefs.Flush();
						currentDownload++;
						totalDownloads++;
					}else{
						progressBar.Value = (float)_size/assetSize[i];
						received = _size;
						break;
					}
				}else{
					break;
				}
			}
		}

		//if all downloaded
		if(totalDownloads==totalAssets){
			Application.LoadLevel(1);
		}else{
			cleanCache();
			
			//Check free disk space
			if(!Application.isEditor){
				try{
					// Compares free space with totalSize, the sum of all asset sizes; if the check
					// throws, the install goes ahead.
					decimal diskSpace = CheckDriveSpace.getAvailableSpaceInBytes(localPath);
					if(diskSpace<totalSize){
						setTopText(17, null);
						exitButton.Hide(false);
						return;
					}
				}catch(System.Exception e){
					Debug.Log("Exception: "+e);
				}
			}
			
			//prevents the Android low memory protection from killing our process during loading
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			
			// Counts bytes already on disk, e.g. 30 MB of 120 MB starts the total bar at 0.25.
			totalProgressBar.Value = (float)currentTotalSize/totalSize;

			transformPosition = transform.position;

			setTopText(0, null);
			setInstallText();
			playMusic();
		}
	}
	
	void writeGameVersion(){
		PlayerPrefs.SetInt("VERSION", gameVersion);
		PlayerPrefs.Flush();
	}
	
	private bool isInsideLocalPath(string path){
		try{
			// Normalises the base to end in exactly one separator so a sibling such as
			// "/data/files2" does not pass as inside "/data/files"; the match is ordinal, and any
			// path error returns false, so nothing is deleted.
			string basePath = Path.GetFullPath(localPath+"/").TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(basePath, System.StringComparison.Ordinal);
		}catch(System.Exception e){
			Debug.Log(e);
			return false;
		}
	}
	
	IEnumerator getFileVersion(){
		string newURL = "http://"+textureCompressionStr+"."+host+"/"+gameVersion+"/VERSION.txt";
		WWW fileVersion = new WWW(newURL);
		
		yield return fileVersion;
		
		if(fileVersion.error!=null){
			bottomText.Text = "Error: "+fileVersion.error;
		}else{
			
			string fileData = fileVersion.text;

			// VERSION.txt holds entries separated by '#', each written as name:size:version.
			string [] split = fileData.Split(new char[]{'#'});
			
			int total = split.Length;
			
			updateAssetName = new string[total];
			updateAssetSize = new int[total];
			updateAssetVersion = new int[total];
			
			int i=0;
			
			// The list must have exactly one entry per known asset; otherwise message 15 is shown
			// and nothing is downloaded.
			if(total!=totalAssets){
				setTopText(15, null);
				yield break;
			}
			
			// totalSize is rebuilt to hold only the bytes still to fetch, and firstToUpdate
			// records the first index that needs work.
			totalSize = 0;
			
			int firstToUpdate = -1;
			
			foreach(string file in split){
				string [] separate = file.Split(new char[]{':'});
				
				string _fileName = separate[0];
				int _fileSize = System.Convert.ToInt32(separate[1]);
				int _fileVersion = System.Convert.ToInt32(separate[2]);
				
				updateAssetName[i] = _fileName;
				updateAssetSize[i] = _fileSize;
				updateAssetVersion[i] = _fileVersion;
				
				string fileToCheck = localPath+"/"+updateAssetName[i];
				
				//check if game need to update files
				if(PlayerPrefs.HasKey(_fileName)){
					// A recorded version different from the listed one marks the old file as
					// stale: it is deleted if it lies under localPath and then fetched in full.
					if(PlayerPrefs.GetInt(_fileName)!=_fileVersion){
						//if it needs to be updated, delete the old one
						if(isInsideLocalPath(fileToCheck)){
							File.Delete(fileToCheck);
						}
						
						if(firstToUpdate==-1)firstToUpdate = i;
						
						totalSize += _fileSize;
					}else if(File.Exists(fileToCheck)){
						FileInfo fi = new FileInfo(fileToCheck);
						int thisFileSize = (int)fi.Length;
						if(thisFileSize!=_fileSize){
							progressBar.Value = (float)thisFileSize/_fileSize;
							received = thisFileSize;
							currentTotalSize += thisFileSize;
							
							if(firstToUpdate==-1)firstToUpdate = i;
							
							totalSize += _fileSize;
						}
					}else{
						
						if(firstToUpdate==-1)firstToUpdate = i;
						totalSize += _fileSize;
					}
				}else{
					if(firstToUpdate==-1)firstToUpdate = i;
					totalSize += _fileSize;
				}
				
				i++;
			}
			
			// When nothing needs fetching, totalSize stays 0 and the else branch writes the new
			// version and loads level 1.
			if(totalSize>0){
				bool hasEnoughSpace = false;
				
				//Check free disk space
				try{
					decimal diskSpace = CheckDriveSpace.getAvailableSpaceInBytes(localPath);
					if(diskSpace<totalSize){
						setTopText(17, null);
						exitButton.Hide(false);
						hasEnoughSpace = false;
					}else{
						hasEnoughSpace = true;
					}
				}catch(System.Exception e){
					// A failing space check is treated as enough space.
					hasEnoughSpace = true;
					Debug.Log("Exception: "+e);
				}
				
				if(hasEnoughSpace){
					
					// Shows the size in MiB to two decimals, e.g. 1,500,000 bytes gives 1.43.
					float updateSize = totalSize/1048576f;
					updateSize = Mathf.Round(updateSize*100f)/100f;
					
					string totalMB = " ("+updateSize+" MB)";
					
					setTopText(14, totalMB);
					
					if(firstToUpdate==-1)firstToUpdate = 0;
					
					currentDownload = firstToUpdate;
					
					gameToUpdate = true;
					
					setInstallText();
					playMusic();
				}
			}else{
				setTopText(13, null);
				
				writeGameVersion();
				
				Application.LoadLevel(1);
			}
		}
	}

	void updateGame(){
		//prevents the Android low memory protection from killing our process during loading
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// Clearing CACHE makes installCache run installGame again once the update is done.
		PlayerPrefs.SetBool("CACHE", false);
		PlayerPrefs.Flush();
		
		setTopText(14, null);
		StartCoroutine("getFileVersion");
	}
	
	/// <summary>
	/// Looks value up in the current language's text array; a language other than these three
	/// leaves the text as it was and only appends add.
	/// </summary>
	void setTopText(int value, string add){
		if(GameManager.Lang == GameManager.Languages.spanish){
			if(value==0 || value==17){
				// %SIZE becomes totalSize in whole MiB by integer division, e.g. 10,000,000 bytes
				// gives 9; Spanish substitutes it for index 17 as well, the other languages only
				// for index 0.
				int MBSize = totalSize/1024/1024;
				string textToDisplay = spanishText[value];
				topText.Text = textToDisplay.Replace("%SIZE", MBSize.ToString());
			}else{
				topText.Text = spanishText[value];
			}
		}else if(GameManager.Lang == GameManager.Languages.english){
			if(value==0){
				int MBSize = totalSize/1024/1024;
				string textToDisplay = englishText[value];
				topText.Text = textToDisplay.Replace("%SIZE", MBSize.ToString());
			}else{
				topText.Text = englishText[value];
			}
		}else if(GameManager.Lang == GameManager.Languages.german){
			if(value==0){
				int MBSize = totalSize/1024/1024;
				string textToDisplay = germanText[value];
				topText.Text = textToDisplay.Replace("%SIZE", MBSize.ToString());
			}else{
				topText.Text = germanText[value];
			}
		}
		
		// add is appended with no separator, whereas setBottomText inserts a space.
		if(add!=null){
			topText.Text += add;
		}
	}
	
	void setBottomText(int value, string other){
		if(GameManager.Lang == GameManager.Languages.spanish){
			bottomText.Text = spanishText[value];
		}else if(GameManager.Lang == GameManager.Languages.english){
			bottomText.Text = englishText[value];
		}else if(GameManager.Lang == GameManager.Languages.german){
			bottomText.Text = germanText[value];
		}
		
		if(other!=null){
			bottomText.Text += " " + other;
		}
	}
	
	/// <summary>
	/// Reveals the progress widgets and labels the buttons from indices 12, 10, 8, 9, 2 and 6 of
	/// the current language's array.
	/// </summary>
	void setInstallText(){
		partialText.Hide(false);
		totalText.Hide(false);
		progressBar.Hide(false);
		totalProgressBar.Hide(false);
		
		exitButton.Hide(false);
		installButton.Hide(false);
		
		if(GameManager.Lang == GameManager.Languages.spanish){
			exitButton.Text = spanishText[12];
			pauseButton.Text = spanishText[10];
			partialDownload.Text = spanishText[8];
			totalDownload.Text = spanishText[9];
			installButton.Text = spanishText[2];
			startButton.Text = spanishText[6];
		}else if(GameManager.Lang == GameManager.Languages.english){
			exitButton.Text = englishText[12];
			pauseButton.Text = englishText[10];
			partialDownload.Text = englishText[8];
			totalDownload.Text = englishText[9];
			installButton.Text = englishText[2];
			startButton.Text = englishText[6];
		}
		
		else if(GameManager.Lang == GameManager.Languages.german){
			exitButton.Text = germanText[12];
			pauseButton.Text = germanText[10];
			partialDownload.Text = germanText[8];
			totalDownload.Text = germanText[9];
			installButton.Text = germanText[2];
			startButton.Text = germanText[6];
		}
		
		partialDownload.Hide(false);
		totalDownload.Hide(false);
	}
	
	void playDownloadCompleted () {
		//Stop music if playing
		if(backgroundMusic!=null && backgroundMusic.isPlaying){
			backgroundMusic.Stop();
		}
		
		AudioSource.PlayClipAtPoint(downloadCompletedSFX, this.transform.position);
	}
	
	void playSFX () {
		AudioSource.PlayClipAtPoint(SFXClick, transformPosition, 0.25f);
	}
	
	void startFetchData () {
		
		playSFX();
		
		if(Application.internetReachability==NetworkReachability.NotReachable){
			setTopText(16, null);
			return;
		}
		
		installButton.Hide(true);
		// currentDownload already points at the first incomplete asset, as set by Awake's scan or
		// by getFileVersion.
		uri = assetToDownload[currentDownload];
		startDownload();
	}
	
	void startDownload(){
		
		//check if the local file exists
		string fileName = null;
		
		fileName = localPath+"/"+assetToDownload[currentDownload];
		
		// An existing file requests only its missing tail through an HTTP Range header that starts
		// at its length, e.g. bytes=4000- for a 4,000-byte file.
		if(File.Exists(fileName)){
			FileInfo fi = new FileInfo(fileName);
			received = (int)fi.Length;
			offset = 0;
			query = "GET /"+gameVersion+"/"+uri+" HTTP/1.1\r\nHost: "+textureCompressionStr+"."+host+"\r\nUser-Agent: everland/"+gameBundleVersion+"\r\nRange: bytes="+received+"-\r\nConnection: close\r\n\r\n";
		}else{
			received = 0;
			offset = 0;
			query = "GET /"+gameVersion+"/"+uri+" HTTP/1.1\r\nHost: "+textureCompressionStr+"."+host+"\r\nUser-Agent: everland/"+gameBundleVersion+"\r\nConnection: close\r\n\r\n";
		}
		
		// Opens a plain TCP connection to port 80; a failed connect closes the socket and shows
		// the install button again for a retry.
		client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Unspecified);
		
		try{
			client.Connect(host, 80);
		}catch(System.Exception ex){
			client.Close();
			bottomText.Text = "Error "+ex.ToString();
			installButton.Hide(false);
			return;
		}
		
		networkStream = new NetworkStream(client);

		byte[] data = Encoding.Default.GetBytes(query);
		
		// Send request headers
		networkStream.Write(data, 0, data.Length);

		BinaryReader reader = new BinaryReader(networkStream, Encoding.Default);
		
		// Read response headers
		string headers = string.Empty;
		
		string header = string.Empty;
		char lastChar = '\0';
		// Reads headers one character at a time: each line ends at '\r', the '\n' after it is
		// consumed, and an empty line ends the header block, leaving the body unread in the
		// stream.
		do {
			header = string.Empty;
			while (true) {
				lastChar = reader.ReadChar();
				
				if (lastChar == '\r')
					break;
				header += lastChar;
			}
			
			// Skip new line
			lastChar = reader.ReadChar();
			
			// Each header is separated by a newline, the additional newline
			// marks the end of the headers.
			headers += header + "\r\n";
		} while (header.Length > 0);

		// Extract content-length
		Regex contentLengthMatcher = new Regex(@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase);
		// For a ranged request Content-Length is the number of bytes still to come, which is why
		// Update compares it with received rather than with the file size.
		contentLength = int.Parse(contentLengthMatcher.Match(headers).Value);

		Regex statusCodeMatcher = new Regex(@"(?<=HTTP/1.1\s)\d+", RegexOptions.IgnoreCase);
		int statusCode = int.Parse(statusCodeMatcher.Match(headers).Value);
		
		// Status 404, 408 and 5xx close the connection before any file is opened and show messages
		// 18, 20 and 19.
		if(statusCode==404){
			client.Close();
			setTopText(18, null);
			return;
		}else if(statusCode==408){
			client.Close();
			setTopText(20, null);
			return;
		}else if(statusCode>=500){
			client.Close();
			setTopText(19, null);
			return;
		}
		
		// OpenOrCreate keeps the existing bytes. When resuming, the stream seeks to the end and
		// the existing length moves from received to offset, e.g. 4,000 bytes on disk gives offset
		// 4000 and received 0.
		fileStream = new FileStream(fileName, FileMode.OpenOrCreate);

		// Write part of the file that has been received
		if(received>0){
			fileStream.Seek(0, SeekOrigin.End);
			offset = received;
			received = 0;
		}
		
		preparePauseButtons();
		
		this.enabled = true;
	}
	
	void preparePauseButtons(){
		setBottomText(3, null);
		bottomText.Hide(false);
		partialText.Hide(false);
		totalText.Hide(false);
		pauseButton.Hide(false);
	}

	// Update is called once per frame
	void Update () {
		//Check if downloaded
		byte [] data = new byte[bufferLength];
		
		// Reads at most bufferLength bytes per frame, and only when data is already waiting, so a
		// frame never blocks on the socket.
		if(received<contentLength){
			if(networkStream.DataAvailable){
				read = networkStream.Read(data, 0, bufferLength);
				
				received+=read;
				fileStream.Write(data, 0, read);
				
				int currentFileSize = 0;
				
				if(gameToUpdate){
					currentFileSize = updateAssetSize[currentDownload];
				}else{
					currentFileSize = assetSize[currentDownload];
				}
				
				// Per-file progress includes bytes from earlier sessions, e.g. offset 4,000 plus
				// received 1,000 of a 10,000-byte file gives 0.5.
				float progress = (float)(received+offset)/currentFileSize;
				
				progressBar.Value = progress;
				
				partialText.Text = (received+offset)+" / "+currentFileSize;
				
				currentTotalSize += read;
				totalText.Text = currentTotalSize+" / "+totalSize;
				
				float fileProgress = (float)currentTotalSize/totalSize;
				totalProgressBar.Value = fileProgress;
				
				string percentageText = Mathf.CeilToInt(fileProgress*100)+"%";
				
				setBottomText(3, percentageText);
				
				if(!dataDownloaded) dataDownloaded = true;
			}else if(client.Poll(0, SelectMode.SelectRead) && client.Available==0){
				//Connection closed before the whole file arrived, install resumes it
				fileStream.Flush();
				// Poll reporting readable with nothing to read means the peer has closed the
				// connection.
				fileStream.Close();
				
				client.Close();
				
				this.enabled = false;
				
				setTopText(20, null);
				
				installButton.Hide(false);
				pauseButton.Hide(true);
			}
		}else{
			// The whole body has arrived, so the file is counted and, if this connection wrote to
			// it, recorded under gameVersion.
			fileStream.Flush();
			fileStream.Close();
			
			client.Close();
			
			totalDownloads++;
			
			if(dataDownloaded){
				PlayerPrefs.SetInt(assetToDownload[currentDownload], gameVersion);
				PlayerPrefs.Flush();
			}
			
			dataDownloaded = false;
			
			// If assets remain, update mode scans for the next stale file; otherwise the next
			// index is downloaded in turn.
			if(totalDownloads<totalAssets){
				currentDownload++;
				
				if(gameToUpdate){
					nextUpdate();
				}else{
					nextDownload();
				}
			}else{
				noMoreFilesToDownload();
			}
		}
	}
	
	//Install multi-assetbundle
	void installCache(){
		// A missing or false CACHE key means the bundles have not yet been installed into Unity's
		// cache.
		if(!PlayerPrefs.HasKey("CACHE") || !PlayerPrefs.GetBool("CACHE")){
			
			setTopText(5, null);
			
			//buttons
			partialText.Hide(true);
			totalText.Hide(true);
			exitButton.Hide(true);
			pauseButton.Hide(true);
			
			progressBar.Value = 0;
			totalProgressBar.Value = 0;
			
			StartCoroutine("installGame");
		}else{
			finishInstallation();	
		}
	}
	
	IEnumerator installGame () {
		
		setBottomText(22, null);

		while (!Caching.ready) {
			yield return null;
		}
		
		setBottomText(23, null);
		Caching.CleanCache();
		
		bool cached = true;

		setBottomText(21, null);
		
		for(int i=0; i<totalDownloads; i++){
			
			using (WWW bundle = WWW.LoadFromCacheOrDownload("file://"+localPath+"/"+assetToDownload[i], gameVersion)) {
				progressBar.Value = 0;
			
				while (!bundle.isDone) {
					
					progressBar.Value = bundle.progress;
					
					float totalProgress = (i+bundle.progress)/totalDownloads;
					totalProgressBar.Value = totalProgress;

					string progressText = Mathf.CeilToInt(totalProgress*100)+"%";

					setBottomText(21, progressText);
					
					yield return null;
				}
				
				// The first failing bundle stops the loop and stores CACHE as false, so
				// installCache runs the install again next time.
				if(bundle.error!=null){
					cached = false;
					Debug.Log(bundle.error);
					break;
				}
			}
		}
		
		PlayerPrefs.SetBool("CACHE", cached);
		PlayerPrefs.Flush();
		
		finishInstallation();
	}
	
	void finishInstallation(){
		playDownloadCompleted();
		
		topText.Text = string.Empty;
		
		progressBar.Hide(true);
		totalProgressBar.Hide(true);
		partialDownload.Hide(true);
		totalDownload.Hide(true);
		
		//Force final bar
		totalProgressBar.Value = 1;

		setBottomText(7, null);
	
		startButton.Hide(false);
		
		this.enabled = false;
	}
	
	void noMoreFilesToDownload(){
		// Writing VERSION here keeps the next launch from taking the update path.
		this.enabled = false;
		writeGameVersion();
		playDownloadCompleted();
		
		topText.Text = string.Empty;
		
		progressBar.Hide(true);
		totalProgressBar.Hide(true);
		partialDownload.Hide(true);
		totalDownload.Hide(true);
		
		//Force final bar
		totalProgressBar.Value = 1;

		setBottomText(7, null);
		
		partialText.Hide(true);
		totalText.Hide(true);
		pauseButton.Hide(true);
		
		startButton.Hide(false);
		
		this.enabled = false;
	}
	
	void nextDownload(){
		uri = assetToDownload[currentDownload];
		
		//Disable update script
		this.enabled = false;
		
		startDownload();
	}
	
	//For updates only
	void nextUpdate(){
		
		bool toDownload = false;
		
		// Scans forward from currentDownload: a missing file is fetched, and an existing file
		// recorded with an older version is deleted and fetched. Any other existing file is
		// skipped. uri is read from assetToDownload at the same index, so both lists must share
		// one order.
		for(int i=currentDownload; i<totalAssets; i++){
			string path = localPath+"/"+updateAssetName[i];
			
			if(File.Exists(path)){
				
				if(PlayerPrefs.HasKey(updateAssetName[i])){
					
					if(PlayerPrefs.GetInt(updateAssetName[i])<updateAssetVersion[i]){
						if(isInsideLocalPath(path)){
							File.Delete(path);
						}
						
						toDownload = true;
						currentDownload = i;
						uri = assetToDownload[currentDownload];
						
						//Disable update script
						this.enabled = false;
						
						break;
					}else{
						toDownload = false;
					}
				}
			}else{
				
				toDownload = true;
				currentDownload = i;
				uri = assetToDownload[currentDownload];

				//Disable update script
				this.enabled = false;
				
				break;
			}
		}
		
		// If no stale file is left, the run finishes as a completed download.
		if(!toDownload){
			noMoreFilesToDownload();
		}else{
			startDownload();
		}
	}
	
	void exitInstaller(){
		
		playSFX();
		
		// enabled is true only while a connection and file are open, so the streams are closed
		// only in that case.
		if(this.enabled){
			fileStream.Flush();
			fileStream.Close();
		
			client.Close();
			
			this.enabled = false;
		}
		
		if(backgroundMusic!=null){
			backgroundMusic.Stop();
		}
		
		Application.Quit();
	}
	
	void pauseDownload(){
		playSFX();
		
		// The partial file stays on disk, and pressing install again resumes it with a Range
		// request.
		fileStream.Flush();
		fileStream.Close();
		
		client.Close();
		
		this.enabled = false;

		setBottomText(11, null);

		installButton.Hide(false);
		pauseButton.Hide(true);
	}
	
	void launchGame(){
		
		playSFX();
		
		setTopText(13, null);
		partialDownload.Hide(true);
		totalDownload.Hide(true);
		partialText.Hide(true);
		totalText.Hide(true);
		progressBar.Hide(true);
		totalProgressBar.Hide(true);
		installButton.Hide(true);
		exitButton.Hide(true);
		startButton.Hide(true);
		
		bottomText.Hide(true);
		
		if(backgroundMusic!=null){
			backgroundMusic.Stop();
		}
		
		Application.LoadLevel(1);
	}
	
	void playMusic () {
		backgroundMusic = this.GetComponent<AudioSource>();
		backgroundMusic.Play();
	}
}
