/*
 * Serializes the global settings held in sys and the story at index num into GameData.d under
 * path, then wraps that file with the project prefix in gameCode and passes the combined bytes to
 * avgsfm.project_save_binary. The file starts with a 30-byte header gap, followed by a
 * length-prefixed settings block and then nested story, page and line records. Each record begins
 * with an int size that is filled in afterwards: the writer seeks past it, writes the contents,
 * then seeks back to store the size. The header goes in last, because it carries a CRC32 of
 * everything after it, so the body must be finished and re-read first. Failures are reported with
 * a MessageBox and are not thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using AVGTOOL.Entity;

namespace AVGTOOL
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// num must be a valid index into storyInfos.List, and every page id in that story's
		/// pageList must be a valid index into listPage.
		/// </summary>
		void writeStory(int num)
		#region 导出数据
		{	
			// Runs before the data file is opened; deploy[2] is also stored below as the game
			// title.
			newObjWin.setup_setting_ini(path, deploy[2]);
			
			// FileMode.Create truncates any existing GameData.d, so an export that stops partway
			// leaves a partial file.
			FileStream fs = new FileStream(path + "\\GameData.d", FileMode.Create);
			BinaryWriter bw;
			int i, j, k;
			int settingsSize;
			int Body;
			List<byte[]> Configure = new List<byte[]>();
			
			bw = new BinaryWriter(fs);
			// Reserves 30 bytes for the header written at the end: the 6-byte "AVGDAT" tag, five
			// ints and the 4-byte checksum.
			bw.Seek(30, SeekOrigin.Current);
			
			// The order of Add calls is the on-disk order of the settings; strings are UTF-8 bytes
			// with no terminator.
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.TitlePic));
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.TitleBGM));
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.EnterSE));
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.ChooseSE));
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.ErrorSE));
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.WarningSE));
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.MessageSkins));
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.Skins));
			Configure.Add(BitConverter.GetBytes(sys.ButtonX));
			Configure.Add(BitConverter.GetBytes(sys.ButtonY));
			Configure.Add(BitConverter.GetBytes(sys.ButtonIndex));
			// These values are converted to int so they are written as 4-byte values.
			int OpenCG = Convert.ToInt32(sys.OpenCG);
			int OpenBGM = Convert.ToInt32(sys.OpenBGM);
			Configure.Add(BitConverter.GetBytes(OpenCG));
			Configure.Add(BitConverter.GetBytes(OpenBGM));
			
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.FontName));
			Configure.Add(BitConverter.GetBytes(sys.FontSize));
			Configure.Add(BitConverter.GetBytes(sys.TextPoint.X));
			Configure.Add(BitConverter.GetBytes(sys.TextPoint.Y));
			// Colors are stored as decimal text with a length prefix; for example R=255, G=0,
			// B=128 becomes "255,0,128".
			string String = sys.FontColor.R + "," + sys.FontColor.G + "," + sys.FontColor.B;
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(String));
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.NameFont));
			Configure.Add(BitConverter.GetBytes(sys.NameSize));
			Configure.Add(BitConverter.GetBytes(sys.NamePoint.X));
			Configure.Add(BitConverter.GetBytes(sys.NamePoint.Y));
			String = sys.NameColor.R + "," + sys.NameColor.G + "," + sys.NameColor.B;
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(String));
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(sys.NameSkins));
			
			Configure.Add(BitConverter.GetBytes(sys.MX));
			Configure.Add(BitConverter.GetBytes(sys.MY));
			Configure.Add(BitConverter.GetBytes(sys.NX));
			Configure.Add(BitConverter.GetBytes(sys.NY));
			int Namecenter = Convert.ToInt32(sys.Namecenter);
			Configure.Add(BitConverter.GetBytes(Namecenter));
			
			string gameTitle = deploy[2];
			Configure.Add(System.Text.Encoding.UTF8.GetBytes(gameTitle));
			
			int adBottom = Convert.ToInt32(adUnder);
			Configure.Add(BitConverter.GetBytes(adBottom));
			
			// Adds one empty string per projectMsg element; each one writes only a zero length, so
			// three elements add 12 bytes.
			for( i = 0; i < projectMsg.Length; i++)
			{
                byte[] ByteString = System.Text.Encoding.UTF8.GetBytes("");
				Configure.Add(ByteString);
			}
			
			settingsSize = 0;
			for( i = 0; i < Configure.Count; i++ )
			{
				// These indices are the fixed-size numeric entries, written without a length
				// prefix. Every other entry is a string and gets a 4-byte length first. This list
				// must match the Add order above and the write loop below, or settingsSize will not
				// equal the bytes actually written.
				if( i == 8 || i == 9 || i == 10 || i == 11 || i == 12 || i == 14 || i == 15 || i == 16 || i == 19 || i == 20 || i == 21 || i == 24 || i == 25 || i == 26 || i == 27 || i == 28 || i == 30 )
				{
					settingsSize = settingsSize + Configure[i].Length;
				}
				else
				{
					// A string entry also counts its 4-byte length prefix, so "abc" adds 7 bytes.
					settingsSize = settingsSize + 4 + Configure[i].Length;
				}
			}
			
			// settingsSize is the byte size of the settings block that follows, not counting this int
			// itself.
			bw.Write(settingsSize);
			for( i = 0; i < Configure.Count; i++ )
			{
				// Uses the same index list as the size loop; a string entry gets an int length
				// from Write(int), then its raw bytes.
				if( i == 8 || i == 9 || i == 10 || i == 11 || i == 12 || i == 14 || i == 15 || i == 16 || i == 19 || i == 20 || i == 21 || i == 24 || i == 25 || i == 26 || i == 27 || i == 28 || i == 30)
				{
					bw.Write(Configure[i]);
				}
				else
				{
					bw.Write(Configure[i].Length);
					bw.Write(Configure[i]);
				}
			}
			// Configure is reused below as the field buffer for each command line.
			Configure.Clear();
			
			//pageList
			int storyCount = 1;
			// The count is fixed at 1, so only story num is exported.
			bw.Write(storyCount);
			
			// Holds stream positions: [0], [1] and [2] are the starts of the story, page and line
			// records; [3], [4] and [5] are their ends.
			long[] ByteArray = new long[6];
			
			for (i = 0; i < storyCount; i++)
			{
				ByteArray[0] = bw.BaseStream.Position;
				// The running Body total is not what gets written; the stored size is recomputed
				// from stream positions after the story is complete.
				Body = 0;
				
				String = (string)storyInfos.List[num]["name"];
				byte[] stringToBytes = System.Text.Encoding.UTF8.GetBytes(String);
				Body = Body + stringToBytes.Length;
				
				// Each pageList entry is a Hashtable whose "id" selects the page in listPage.
				List<Hashtable> p = (List<Hashtable>)storyInfos.List[num]["pageList"];
				int pageCount = p.Count;
				
				Body = Body + 4;

                //设置PageName
				bw.Seek((int)ByteArray[0] + 4, SeekOrigin.Begin);
				bw.Write(stringToBytes.Length);
				bw.Write(stringToBytes);

				bw.Write(pageCount);

                //虚线
				
				for (j = 0; j < p.Count; j++)
				{
					// Start of a page record: size slot, name length and bytes, line count, then
					// the line records.
					ByteArray[1] = bw.BaseStream.Position;
					int tBody = 0;
					
					//Seting[5]       /* 0|1, 命令数 */
					int lineCount = listPage[(int)p[j]["id"]].List.Count;
					tBody = tBody + 4;
					
					String = listPage[(int)p[j]["id"]].Name;
					stringToBytes = Encoding.UTF8.GetBytes(String);
					Body = Body + stringToBytes.Length;
					
					bw.Seek((int)ByteArray[1] + 4, SeekOrigin.Begin);
					bw.Write( stringToBytes.Length );
					bw.Write( stringToBytes );
					
					bw.Write( lineCount );
					
					//实线                                /*虚线with实线*/
					
					for (k = 0; k < listPage[(int)p[j]["id"]].List.Count; k++)        /* 循环取命令数 */
					{
						ByteArray[2] = bw.BaseStream.Position;
						int lBody = 0;
						// Clearing keeps the indices at 0 to 32, which the Configure[n] lookups
						// and the write loop below depend on.
						Configure.Clear();
						
						int sgPriority = listPage[(int)p[j]["id"]].List[k].sgPriority;
						Configure.Add(BitConverter.GetBytes(sgPriority));
						lBody = lBody + 4;
						
						String = listPage[(int)p[j]["id"]].List[k].Name;
						Configure.Add(Encoding.UTF8.GetBytes(String));
						lBody = lBody + Configure[1].Length;
						
						String = listPage[(int)p[j]["id"]].List[k].sgText;
						Configure.Add(Encoding.UTF8.GetBytes(String));
						lBody = lBody + Configure[2].Length;
						
						String = listPage[(int)p[j]["id"]].List[k].NameColor.R + "," + listPage[(int)p[j]["id"]].List[k].NameColor.G + "," + listPage[(int)p[j]["id"]].List[k].NameColor.B;
						Configure.Add(Encoding.UTF8.GetBytes(String));
						lBody = lBody + Configure[3].Length;
						
						unchecked
						{
							// Each of the three figure slots is stored as an int mirror flag
							// followed by a picture path.
							int mirror0 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].Mirror[0]);
							string figure0 = listPage[(int)p[j]["id"]].List[k].sgFigurePic[0];
							Configure.Add(BitConverter.GetBytes(mirror0));
							Configure.Add(Encoding.UTF8.GetBytes(figure0));
							lBody = lBody + 4;
							lBody = lBody + Configure[5].Length;
							
							int mirror1 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].Mirror[1]);
							string figure1 = listPage[(int)p[j]["id"]].List[k].sgFigurePic[1];
							Configure.Add(BitConverter.GetBytes(mirror1));
							Configure.Add(Encoding.UTF8.GetBytes(figure1));
							lBody = lBody + 4;
							lBody = lBody + Configure[7].Length;
							
							int mirror2 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].Mirror[2]);
							string figure2 = listPage[(int)p[j]["id"]].List[k].sgFigurePic[2];
							Configure.Add(BitConverter.GetBytes(mirror2));
							Configure.Add(Encoding.UTF8.GetBytes(figure2));
							lBody = lBody + 4;
							lBody = lBody + Configure[9].Length;
						}
						// The three background paths follow the figures, each as a length-prefixed
						// string.
						String = listPage[(int)p[j]["id"]].List[k].sgBackgroundPic[0];
						Configure.Add(Encoding.UTF8.GetBytes(String));
						lBody = lBody + Configure[10].Length;
						
						String = listPage[(int)p[j]["id"]].List[k].sgBackgroundPic[1];
						Configure.Add(Encoding.UTF8.GetBytes(String));
						lBody = lBody + Configure[11].Length;
						
						String = listPage[(int)p[j]["id"]].List[k].sgBackgroundPic[2];
						Configure.Add(Encoding.UTF8.GetBytes(String));
						lBody = lBody + Configure[12].Length;
						
						
						{
							int bgmValue = listPage[(int)p[j]["id"]].List[k].BgmValue;
							Configure.Add(BitConverter.GetBytes(bgmValue));
							lBody = lBody + 4;
								
							String = listPage[(int)p[j]["id"]].List[k].sgBGM;
							Configure.Add(Encoding.UTF8.GetBytes(String));
							lBody = lBody + Configure[14].Length;
							
							int seValue = listPage[(int)p[j]["id"]].List[k].SeValue;
							Configure.Add(BitConverter.GetBytes(seValue));
							lBody = lBody + 4;
								
							String = listPage[(int)p[j]["id"]].List[k].sgSE;
							Configure.Add(Encoding.UTF8.GetBytes(String));
							lBody = lBody + Configure[16].Length;
						}
						
						int sgSpeed = listPage[(int)p[j]["id"]].List[k].sgSpeed;
						Configure.Add(BitConverter.GetBytes(sgSpeed));
						lBody = lBody + 4;
						
						int sgWeather = listPage[(int)p[j]["id"]].List[k].sgWeather;
						Configure.Add(BitConverter.GetBytes(sgWeather));
						lBody = lBody + 4;
						
						int sgVibration = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].sgVibration);
						Configure.Add(BitConverter.GetBytes(sgVibration));
						lBody = lBody + 4;
						
						int TextStyle = listPage[(int)p[j]["id"]].List[k].TextStyle;
						Configure.Add(BitConverter.GetBytes(TextStyle));
						lBody = lBody + 4;
						
						int TextPosition = listPage[(int)p[j]["id"]].List[k].TextPosition;
						Configure.Add(BitConverter.GetBytes(TextPosition));
						lBody = lBody + 4;
						
						int Wait = listPage[(int)p[j]["id"]].List[k].Wait;
						Configure.Add(BitConverter.GetBytes(Wait));
						
						int Opacity1 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].Opacity[0]);
						Configure.Add(BitConverter.GetBytes(Opacity1));
						int Opacity2 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].Opacity[1]);
						Configure.Add(BitConverter.GetBytes(Opacity2));
						int Opacity3 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].Opacity[2]);
						Configure.Add(BitConverter.GetBytes(Opacity3));
						
						
						int BackFade1 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].BackFade[0]);
						Configure.Add(BitConverter.GetBytes(BackFade1));
						int BackFade2 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].BackFade[1]);
						Configure.Add(BitConverter.GetBytes(BackFade2));
						int BackFade3 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].BackFade[2]);
						Configure.Add(BitConverter.GetBytes(BackFade3));
						
						int FigureFade1 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].FigureFade[0]);
						Configure.Add(BitConverter.GetBytes(FigureFade1));
						int FigureFade2 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].FigureFade[1]);
						Configure.Add(BitConverter.GetBytes(FigureFade2));
						int FigureFade3 = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].FigureFade[2]);
						Configure.Add(BitConverter.GetBytes(FigureFade3));
						
						int Cgswitch = Convert.ToInt32(listPage[(int)p[j]["id"]].List[k].Cgswitch);
						Configure.Add(BitConverter.GetBytes(Cgswitch));
						
						// Leaves the line's 4-byte size slot empty and writes the 33 fields after
						// it.
						bw.Seek((int)ByteArray[2] + 4, SeekOrigin.Begin);
						for (int l = 0; l < Configure.Count; l++)
						{
							// These are the 11 string fields. The other 22 fields are int locals,
							// so each writes 4 bytes. A record body is 88 + 44 + total string
							// bytes; with only Name "A" and color "0,0,0" non-empty, that is 132 +
							// 6 = 138.
							if (l == 1 || l == 2 || l == 3 || l == 5 || l == 7 || l == 9 || l == 10 || l == 11 || l == 12 || l == 14 || l == 16)
							{
								bw.Write(Configure[l].Length);
								bw.Write(Configure[l]);
							}
							else
							{
								bw.Write(Configure[l]);
							}
						}
						
						ByteArray[5] = bw.BaseStream.Position;
						
						// The size excludes the 4-byte slot itself, matching the 138 from the
						// example above.
						lBody = (int)ByteArray[5] - (int)ByteArray[2] - 4;
						
						bw.Seek((int)ByteArray[2], SeekOrigin.Begin);
						bw.Write(lBody);
						
						// Returns to the end so the next record is appended after this one.
						bw.Seek((int)ByteArray[5], SeekOrigin.Begin);
					}
					
					
					ByteArray[4] = bw.BaseStream.Position;
					
					// The page size covers its name, line count and all its line records.
					tBody = (int)ByteArray[4] - (int)ByteArray[1] - 4;
					
					bw.Seek((int)ByteArray[1], SeekOrigin.Begin);
					bw.Write(tBody);
					
					bw.Seek((int)ByteArray[4], SeekOrigin.Begin);
				}
				
				ByteArray[3] = bw.BaseStream.Position;
				
				// The story size covers its name, page count and every page record.
				Body = (int)ByteArray[3] - (int)ByteArray[0] - 4;
				
				bw.Seek((int)ByteArray[0], SeekOrigin.Begin);
				bw.Write(Body);
				
				bw.Seek((int)ByteArray[3], SeekOrigin.Begin);
				
				//保存信息
				try
				{
					// Closing flushes the body to disk so it can be re-read for the checksum.
					bw.Flush();
					bw.Close();
					
					fs = new FileStream(path + "\\GameData.d", FileMode.Open);
					BinaryReader br = new BinaryReader(fs);
					// The bytes after the 30-byte header: the settings size through the last line
					// record.
					byte[] contents = new byte[fs.Length - 30];
					
					fs.Seek(30, SeekOrigin.Begin);
					br.Read(contents, 0, contents.Length);
					
					fs.Flush();
					fs.Close();
					
					bw.Close();
					
					// The checksum is computed over exactly those body bytes.
					Crc32 crc32 = new Crc32();
					crc32.CrcAdd(contents, contents.Length);
					UInt32 checksum = crc32.CrcGet();

					fs = new FileStream(path + "\\GameData.d", FileMode.Open);
					bw = new BinaryWriter(fs);
					
					/* save GameData.d header */
					
					bw.Seek(0, SeekOrigin.Begin);
					
					// 6 tag bytes, plus five 4-byte ints, plus the 4-byte checksum, fill the
					// reserved 30 bytes exactly.
					bw.Write(System.Text.Encoding.UTF8.GetBytes("AVGDAT"));
					
					// These header values are constants and do not depend on the project.
					int version = 10;
					int structWByte = 0;
					int x = 800;
					int y = 600;
					int gametype = 1;
					int[] gameSet ={version, structWByte, x, y, gametype};
					foreach (int p1 in gameSet)
					{
						bw.Write(p1);
					}
					
					bw.Write(checksum);
					bw.Flush();
					br.Close();
					fs.Close();
					
					fs = new FileStream(path + "\\GameData.d", FileMode.Open);
					br = new BinaryReader(fs);
					// This reads the whole file, header included, which becomes the payload after
					// the project prefix.
					byte[] GameData = new byte[fs.Length];
					
					fs.Seek(0, SeekOrigin.Begin);
					br.Read(GameData, 0, GameData.Length);
					
					fs.Flush();
					fs.Close();
					bw.Close();
					
					// The 4-byte length of the file, stored between the prefix and the file bytes.
					byte[] GameDate = BitConverter.GetBytes(GameData.Length);
					
					// Layout: the prefix, then the length, then the file. With a 100-byte
					// gameCode, equal to iProjectInfoSize, and a 500-byte file, the parts start at
					// offsets 0, 100 and 104, for 604 bytes in total.
					byte[] retunCode = new byte[iProjectInfoSize + GameDate.Length + GameData.Length];		    
					
					gameCode.CopyTo(retunCode, 0);
					GameDate.CopyTo(retunCode, gameCode.Length);
					GameData.CopyTo(retunCode, gameCode.Length + GameDate.Length);

					// A return of 0 is treated as success; any other value is shown to the user as
					// an error code.
					int iRet = avgsfm.project_save_binary(retunCode, retunGame);
					if (iRet == 0)
					{
						// The first gameCode.Length bytes of the buffer, as they stand after the
						// call, replace gameCode for later exports.
						Array.Copy(retunCode, 0, gameCode, 0, gameCode.Length);
						// Create truncates the file again, so on success GameData.d holds the full
						// combined buffer, not just header and body.
						fs = new FileStream(path + "\\GameData.d", FileMode.Create);
						bw = new BinaryWriter(fs);
						
						bw.Write(retunCode);						
						br.Close();
			            fs.Close();
					}
					else
					{
						// On a nonzero return, GameData.d keeps the header-and-body form without
						// the prefix.
						MessageBox.Show("导出数据失败，错误代码：" + iRet.ToString() + "。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
				catch (Exception e)
				{
					// Any exception in the save phase is shown to the user and the current stream
					// is closed; nothing is rethrown.
					MessageBox.Show("导出数据失败：" + e.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					fs.Close();
				}
			}
		}
	}
	#endregion
}
