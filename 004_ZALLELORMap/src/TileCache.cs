/*
 * Stores rendered map tiles as PNG files in one directory, one file per zoom and tile number, and
 * reads them back as frozen bitmaps. One static mutex shared by every instance serializes the file
 * access. Each operation waits at most 100 ms for it (Dispose waits 1000 ms), and on timeout or
 * any file error it quietly reports a miss, skips the write or returns false.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Threading;

namespace ZALLELOR.Map {
	// **********************************************************************************************

	[DebuggerDisplay("{CachePath,nq}")]
	public class TileCache : IDisposable {
		/// <summary>
		/// Static, so it is shared by every cache instance in the process, even ones with different
		/// paths.
		/// </summary>
		private static Mutex Mutex = new Mutex();

		#region 프로퍼티

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool mIsClearByClose = false;
		public bool IsClearByClose {
			get {
				return this.mIsClearByClose;
			}

			set {
				this.mIsClearByClose = value;
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string mCachePath = "";
		public string CachePath {
			get {
				return this.mCachePath;
			}

			// Null or empty falls back to MapCache. A relative path is placed under the user's
			// application data folder, inside a subfolder named by the executing assembly's
			// company attribute when there is one. For example, "Tiles" becomes
			// ApplicationData\<company>\Tiles.
			set {
				this.mCachePath = value;
				switch(this.mCachePath) {
				case null:
				case "":
					this.mCachePath = "MapCache";
					break;
				}
				if(Path.IsPathRooted(this.mCachePath) == false) {
					string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
					object[] attrs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
					if(attrs.Length >= 1) {
						string szCompany = ((AssemblyCompanyAttribute)attrs[0]).Company;
						dirPath = Path.Combine(dirPath, szCompany);
					}
					this.mCachePath = Path.Combine(dirPath, this.CachePath);
				}
			}
		}
		#endregion

		#region 구성 및 해제자

		public TileCache(string szCachePath = null) {
			this.CachePath = szCachePath;
		}

		public void Dispose() {
			// The directory is deleted only when IsClearByClose is set and the mutex is obtained
			// within one second; otherwise the files stay.
			if(this.IsClearByClose && TileCache.Mutex.WaitOne(1000)) {
				try {
					if(Directory.Exists(this.CachePath) == true) {
						Directory.Delete(this.CachePath, true);
					}
				} catch(Exception) {
				} finally {
					TileCache.Mutex.ReleaseMutex();
				}
			}
		}
		#endregion

		#region 파일명
		private string MakeFileName(int nZoom, int nX, int nY) {
			// Two hex digits of zoom, then five each of X and Y. For example, zoom 3, x 10, y 255
			// gives 030000A000FF.png. Clear(int) matches on these leading zoom digits.
			return String.Format("{0:X2}{1:X5}{2:X5}.png", nZoom, nX, nY);
		}

		private string MakeFilePath(int nZoom, int nX, int nY) {
			return Path.Combine(this.CachePath, this.MakeFileName(nZoom, nX, nY));
		}
		#endregion

		#region 기능
		// ---------------------------------------------------------------
		// IsAvailable ()
		// ---------------------------------------------------------------
		public bool IsAvailable(int nZoom, int nX, int nY) {
			if(TileCache.Mutex.WaitOne(100) == false) {
				return false;
			}
			try {
				return File.Exists(this.MakeFilePath(nZoom, nX, nY));
			} finally {
				TileCache.Mutex.ReleaseMutex();
			}
		}

		// ---------------------------------------------------------------
		// GetMapTile ()
		// ---------------------------------------------------------------
		
		public TileData GetMapTile(int nZoom, int nX, int nY) {
			if(TileCache.Mutex.WaitOne(100) == false) {
				return null;
			}
			try {
				string szPath = this.MakeFilePath(nZoom, nX, nY);
				if(File.Exists(szPath)) {
					// OnLoad reads the whole file and closes it, and Freeze lets the bitmap be
					// used from other threads.
					BitmapFrame oBitmap = BitmapFrame.Create(new Uri(szPath), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
					oBitmap.Freeze();
					return new TileData(nZoom, nX, nY, oBitmap);
				}
			} catch(Exception) {
			} finally {
				TileCache.Mutex.ReleaseMutex();
			}
			return null;
		}

		// ---------------------------------------------------------------
		// AddMapTile()
		// ---------------------------------------------------------------
		public void AddMapTile(TileData oMapTile) {
			// 이미지가 없다면...
			if(oMapTile == null || oMapTile.Image == null) {
				return;
			}

			if(TileCache.Mutex.WaitOne(100) == false) {
				return;
			}
			try {
				string szPath = this.MakeFilePath(oMapTile.Zoom, oMapTile.X, oMapTile.Y);

				// 파일이 이미 존재한다면 바로 리턴!
				if(File.Exists(szPath) == true) {
					// An existing file is never overwritten, so a newly rendered tile keeps the
					// first stored image until the cache is cleared.
					return;
				}

				// 폴더가 없으면 생성.
				string szDir = Path.GetDirectoryName(szPath);
				if(Directory.Exists(szDir) == false) {
					Directory.CreateDirectory(szDir);
				}

				// 파일을 저장한다.
				PngBitmapEncoder oEncoder = new PngBitmapEncoder();
				oEncoder.Frames.Add(BitmapFrame.Create(oMapTile.Image));
				using(FileStream fileStream = new FileStream(szPath, FileMode.Create)) {
					oEncoder.Save(fileStream);
				}
			} catch(Exception) {
			} finally {
				TileCache.Mutex.ReleaseMutex();
			}
		}

		public bool Clear() {
			if(TileCache.Mutex.WaitOne(100)) {
				try {
					if(Directory.Exists(this.CachePath) == true) {
						Directory.Delete(this.CachePath, true);
					}
					// True when the directory is gone or never existed; false on mutex timeout or
					// delete failure.
					return true;	// 성공.
				} catch(Exception) {
				} finally {
					TileCache.Mutex.ReleaseMutex();
				}
			}
			return false;
		}

		public void Clear(int nZoomLevel) {
			if(TileCache.Mutex.WaitOne(100)) {
				try {
					// Matches the two-digit hex zoom prefix in every subfolder; a missing cache
					// directory throws, and the catch ignores it.
					string[] aFiles = Directory.GetFiles(this.CachePath, string.Format("{0:X2}*.png", nZoomLevel), SearchOption.AllDirectories);
					foreach(string szPath in aFiles) {
						File.Delete(szPath);
					}
				} catch(Exception) {
				} finally {
					TileCache.Mutex.ReleaseMutex();
				}
			}
		}
		#endregion
	}
}
