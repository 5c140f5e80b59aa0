/*
 * Exports the editor's project to a binary GameData.d file in the given folder. writePSVAndroid
 * first leaves a 30-byte gap for the header. It then writes a system-settings block prefixed by
 * its total size, followed by a tree of stories, pages and page entries, where each node starts
 * with a 4-byte size that is filled in after its contents are written. The file is then reopened,
 * a Crc32 value is computed over everything past the header, and the header is written last. The
 * static fields supply the ini path, the game title and the ad-placement flag.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AVGTOOL.Entity;

namespace AVGTOOL{
	public partial class MainForm : Form {
		/// <summary>
		/// Passed as the first argument to setup_setting_ini at the start of the export.
		/// </summary>
		public static string path = "";
		/// <summary>
		/// Must hold at least three entries: deploy[2] goes to the settings ini and is also written
		/// as the game title in the system block.
		/// </summary>
		public static string[] deploy;
		/// <summary>
		/// Converted to an int (1 or 0) and written as entry 30 of the system block, just before
		/// the project messages.
		/// </summary>
		public static bool adUnder;

		/// <summary>
		/// folder must already exist; GameData.d is created there, or truncated if present. DEBUG
		/// is also stored in the header, and when it equals 1 the project message strings are
		/// exported; any other value writes empty strings in their place.
		/// </summary>
		public void writePSVAndroid(string folder, int DEBUG){
			newObjWin.setup_setting_ini(path, deploy[2]);

			FileStream stream = new FileStream(folder+"\\GameData.d",FileMode.Create);
			BinaryWriter writer = new BinaryWriter(stream);
			// On the new, empty stream this puts the writer at offset 30. That reserves room for
			// the header written last: a 6-byte tag, five 4-byte ints and a 4-byte checksum.
			writer.Seek(30, SeekOrigin.Current);
			List<byte[]> listByte = new List<byte[]>();

			// The position of each Add matters: both loops below use the list index alone to
			// decide whether an entry gets a 4-byte length prefix or is written raw.
			listByte.Add(Encoding.UTF8.GetBytes(sys.TitlePic));					//系统信息更新
			listByte.Add(Encoding.UTF8.GetBytes(sys.TitleBGM));
			listByte.Add(Encoding.UTF8.GetBytes(sys.EnterSE));
			listByte.Add(Encoding.UTF8.GetBytes(sys.ChooseSE));
			listByte.Add(Encoding.UTF8.GetBytes(sys.ErrorSE));
			listByte.Add(Encoding.UTF8.GetBytes(sys.WarningSE));
			listByte.Add(Encoding.UTF8.GetBytes(sys.MessageSkins));
			listByte.Add(Encoding.UTF8.GetBytes(sys.Skins));
			listByte.Add(BitConverter.GetBytes(sys.ButtonX));
			listByte.Add(BitConverter.GetBytes(sys.ButtonY));
			listByte.Add(BitConverter.GetBytes(sys.ButtonIndex));
			// These flags are converted to ints so each one is written as a 4-byte value.
			int opencg = Convert.ToInt32(sys.OpenCG);
			int openbgm = Convert.ToInt32(sys.OpenBGM);
			listByte.Add(BitConverter.GetBytes(opencg));
			listByte.Add(BitConverter.GetBytes(openbgm));
			listByte.Add(Encoding.UTF8.GetBytes(sys.FontName));
			listByte.Add(BitConverter.GetBytes(sys.FontSize));
			listByte.Add(BitConverter.GetBytes(sys.TextPoint.X));
			listByte.Add(BitConverter.GetBytes(sys.TextPoint.Y));
			string fontColor = sys.FontColor.R + "," + sys.FontColor.G + "," + sys.FontColor.B;
			listByte.Add(Encoding.UTF8.GetBytes(fontColor));
			listByte.Add(Encoding.UTF8.GetBytes(sys.NameFont));
			listByte.Add(BitConverter.GetBytes(sys.NameSize));
			listByte.Add(BitConverter.GetBytes(sys.NamePoint.X));
			listByte.Add(BitConverter.GetBytes(sys.NamePoint.Y));
			string nameColor = sys.NameColor.R + "," + sys.NameColor.G + "," + sys.NameColor.B;
			listByte.Add(Encoding.UTF8.GetBytes(nameColor));
			listByte.Add(Encoding.UTF8.GetBytes(sys.NameSkins));
			listByte.Add(BitConverter.GetBytes(sys.MX));
			listByte.Add(BitConverter.GetBytes(sys.MY));
			listByte.Add(BitConverter.GetBytes(sys.NX));
			listByte.Add(BitConverter.GetBytes(sys.NY));
			int namecenter = Convert.ToInt32(sys.Namecenter);
			listByte.Add(BitConverter.GetBytes(namecenter));
			string gameTitle = deploy[2];
			listByte.Add(Encoding.UTF8.GetBytes(gameTitle));
			int adBottom = Convert.ToInt32(adUnder);
			listByte.Add(BitConverter.GetBytes(adBottom));
			// Both branches add one entry per project message, so the entry count is the same
			// either way. In the non-debug case each entry is zero-length and is written as just a
			// 4-byte length of 0.
			if(DEBUG == 1){
				for (int i=0; i < projectMsg.Length; i++){
					byte[] bytes = Encoding.UTF8.GetBytes(projectMsg[i]);
					listByte.Add(bytes);
				}
			}else{
				for (int i=0; i < projectMsg.Length; i++){
					byte[] bytes = Encoding.UTF8.GetBytes("");
					listByte.Add(bytes);
				}
			}

			// allbyte is the exact byte length of the block written after it. Raw entries count
			// only their own bytes, and every other entry adds 4 for its length prefix; for
			// example, an 8-byte TitlePic string at index 0 adds 12.
			int allbyte = 0;
			for (int i=0; i<listByte.Count; i++){
				// These are the numeric entries from ButtonX through adBottom, leaving out the
				// strings at 13, 17, 18, 22, 23 and 29. This list must stay identical to the one
				// in the writing loop and must match the order of the Add calls above.
				if(i==8 || i==9 || i==10 || i==11 || i==12 || i==14 || i==15 || i==16 || i==19 || i==20 || i==21 || i==24 || i==25 || i==26 || i==27 || i==28 || i==30){
					allbyte += listByte[i].Length;
				}else{
					allbyte += 4 + listByte[i].Length;
				}
			}
			writer.Write(allbyte);
			for (int i=0; i<listByte.Count; i++){
				if(i==8 || i==9 || i==10 || i==11 || i==12 || i==14 || i==15 || i==16 || i==19 || i==20 || i==21 || i==24 || i==25 || i==26 || i==27 || i==28 || i==30){
					writer.Write(listByte[i]);
				}else{
					writer.Write(listByte[i].Length);
					writer.Write(listByte[i]);
				}
			}
			// The same list is reused as scratch space for every page entry below.
			listByte.Clear();
			int count = storyInfos.List.Count;
			writer.Write(count);
			// ls[0], ls[1] and ls[2] hold the positions of the size fields of the current story,
			// page and entry; ls[3], ls[4] and ls[5] hold where each of them ends.
			long[] ls = {0, 0, 0, 0, 0, 0};
			int addbyte;
			for(int i = 0; i < storyInfos.List.Count; i++){
				ls[0] = writer.BaseStream.Position;
				addbyte = 0;
				string sgName = (string)storyInfos.List[i]["name"];
				byte[] byteName = Encoding.UTF8.GetBytes(sgName);
				addbyte += byteName.Length;
				List<Hashtable> pageList = (List<Hashtable>)storyInfos.List[i]["pageList"];
				int pageCount = pageList.Count;
				addbyte += 4;
				// Skips the story's 4-byte size field, then writes the name length, the name and
				// the page count. The size is patched in once all of the story's pages are
				// written.
				writer.Seek((int)ls[0] + 4, SeekOrigin.Begin);			//定位4
				writer.Write(byteName.Length);
				writer.Write(byteName);
				writer.Write(pageCount);
				for(int j = 0; j < pageList.Count; j++){
					ls[1] = writer.BaseStream.Position;
					int addbyte1 = 0;
					// Each pageList item's "id" is an index into listPage, and listCount is the
					// number of entries on that page.
					int listCount = listPage[(int)pageList[j]["id"]].List.Count;
					addbyte1 += 4;
					string pgName = listPage[(int)pageList[j]["id"]].Name;
					byte[] byteName1 = Encoding.UTF8.GetBytes(pgName);
					addbyte += byteName1.Length;
					// The page layout mirrors the story's: a 4-byte size to patch later, then the
					// name length, the name and the entry count.
					writer.Seek((int)ls[1] + 4, SeekOrigin.Begin);		//定位4
					writer.Write(byteName1.Length);
					writer.Write(byteName1);
					writer.Write(listCount);
					for(int k = 0; k < listPage[(int)pageList[j]["id"]].List.Count; k++){
						ls[2] = writer.BaseStream.Position;
						int addbyte2 = 0;
						listByte.Clear();
						int sgPriority = listPage[(int)pageList[j]["id"]].List[k].sgPriority;
						// Entry fields are added in a fixed order, so list indices 0 to 32 match
						// the write loop below.
						listByte.Add(BitConverter.GetBytes(sgPriority));
						addbyte2 += 4;
						string name = listPage[(int)pageList[j]["id"]].List[k].Name;
						listByte.Add(Encoding.UTF8.GetBytes(name));
						addbyte2 += listByte[1].Length;
						string sgText = listPage[(int)pageList[j]["id"]].List[k].sgText;
						listByte.Add(Encoding.UTF8.GetBytes(sgText));
						addbyte2 += listByte[2].Length;
						// The colour is stored as text, for example "255,128,0", so it is written
						// as a length-prefixed string.
						string sgColor = listPage[(int)pageList[j]["id"]].List[k].NameColor.R + "," + 
										listPage[(int)pageList[j]["id"]].List[k].NameColor.G + "," + 
										listPage[(int)pageList[j]["id"]].List[k].NameColor.B;
						listByte.Add(Encoding.UTF8.GetBytes(sgColor));
						addbyte2 += listByte[3].Length;
						int mirror0 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Mirror[0]);
						string figure0 = listPage[(int)pageList[j]["id"]].List[k].sgFigurePic[0];
						listByte.Add(BitConverter.GetBytes(mirror0));
						listByte.Add(Encoding.UTF8.GetBytes(figure0));
						addbyte2 += 4;
						addbyte2 += listByte[5].Length;
						int mirror1 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Mirror[1]);
						string figure1 = listPage[(int)pageList[j]["id"]].List[k].sgFigurePic[1];
						listByte.Add(BitConverter.GetBytes(mirror1));
						listByte.Add(Encoding.UTF8.GetBytes(figure1));
						addbyte2 += 4;
						addbyte2 += listByte[7].Length;
						int mirror2 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Mirror[2]);
						string figure2 = listPage[(int)pageList[j]["id"]].List[k].sgFigurePic[2];
						listByte.Add(BitConverter.GetBytes(mirror2));
						listByte.Add(Encoding.UTF8.GetBytes(figure2));
						addbyte2 += 4;
						addbyte2 += listByte[9].Length;
						string scene0 = listPage[(int)pageList[j]["id"]].List[k].sgBackgroundPic[0];
						listByte.Add(Encoding.UTF8.GetBytes(scene0));
						addbyte2 += listByte[10].Length;
						string scene1 = listPage[(int)pageList[j]["id"]].List[k].sgBackgroundPic[1];
						listByte.Add(Encoding.UTF8.GetBytes(scene1));
						addbyte2 += listByte[11].Length;
						string scene2 = listPage[(int)pageList[j]["id"]].List[k].sgBackgroundPic[2];
						listByte.Add(Encoding.UTF8.GetBytes(scene2));
						addbyte2 += listByte[12].Length;
						int bgmValue = listPage[(int)pageList[j]["id"]].List[k].BgmValue;
						listByte.Add(BitConverter.GetBytes(bgmValue));
						addbyte2 += 4;
						string pgBGM = listPage[(int)pageList[j]["id"]].List[k].sgBGM;
						listByte.Add(Encoding.UTF8.GetBytes(pgBGM));
						addbyte2 += listByte[14].Length;
						int seValue = listPage[(int)pageList[j]["id"]].List[k].SeValue;
						listByte.Add(BitConverter.GetBytes(seValue));
						addbyte2 += 4;
						string pgSE = listPage[(int)pageList[j]["id"]].List[k].sgSE;
						listByte.Add(Encoding.UTF8.GetBytes(pgSE));
						addbyte2 += listByte[16].Length;
						int sgSpeed = listPage[(int)pageList[j]["id"]].List[k].sgSpeed;
						listByte.Add(BitConverter.GetBytes(sgSpeed));
						addbyte2 += 4;
						int sgWeather = listPage[(int)pageList[j]["id"]].List[k].sgWeather;
						listByte.Add(BitConverter.GetBytes(sgWeather));
						addbyte2 += 4;
						int sgVibration = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].sgVibration);
						listByte.Add(BitConverter.GetBytes(sgVibration));
						addbyte2 += 4;
						int textStyle = listPage[(int)pageList[j]["id"]].List[k].TextStyle;
						listByte.Add(BitConverter.GetBytes(textStyle));
						addbyte2 += 4;
						int text_position = listPage[(int)pageList[j]["id"]].List[k].TextPosition;
						listByte.Add(BitConverter.GetBytes(text_position));
						addbyte2 += 4;
						int wait_info = listPage[(int)pageList[j]["id"]].List[k].Wait;
						listByte.Add(BitConverter.GetBytes(wait_info));
						int opacity_info1 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Opacity[0]);
						listByte.Add(BitConverter.GetBytes(opacity_info1));
						int opacity_info2 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Opacity[1]);
						listByte.Add(BitConverter.GetBytes(opacity_info2));
						int opacity_info3 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Opacity[2]);
						listByte.Add(BitConverter.GetBytes(opacity_info3));
						int back_fadein = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].BackFade[0]);
						listByte.Add(BitConverter.GetBytes(back_fadein));
						int back_fade_out = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].BackFade[1]);
						listByte.Add(BitConverter.GetBytes(back_fade_out));
						int back_next_fade = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].BackFade[2]);
						listByte.Add(BitConverter.GetBytes(back_next_fade));
						int figure_fadein = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].FigureFade[0]);
						listByte.Add(BitConverter.GetBytes(figure_fadein));
						int figure_fade_out = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].FigureFade[1]);
						listByte.Add(BitConverter.GetBytes(figure_fade_out));
						int figure_next_fade = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].FigureFade[2]);
						listByte.Add(BitConverter.GetBytes(figure_next_fade));
						int pagecg = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Cgswitch);
						listByte.Add(BitConverter.GetBytes(pagecg));
						// Skips the entry's own 4-byte size field before writing the fields.
						writer.Seek((int)ls[2] + 4, SeekOrigin.Begin);		//定位4
						for(int l = 0; l < listByte.Count; l++){
							// These indices are the strings: name, text, colour, three figure
							// pictures, three backgrounds, BGM and SE. They get a length prefix;
							// every other index was built from an int and is written as 4 raw
							// bytes.
							if(l==1 || l==2 || l==3 || l==5 || l==7 || l==9 || l==10 || l==11 || l==12 || l==14 || l==16){
								writer.Write(listByte[l].Length);
								writer.Write(listByte[l]);
							}else{
								writer.Write(listByte[l]);
							}
						}
						ls[5] = writer.BaseStream.Position;
						// The stored size comes from stream positions, not from the running
						// addbyte2 total. For example, if the entry's size field is at 100, its
						// data starts at 104, and an end at 180 gives 76. The writer then returns
						// to the end so the next entry follows on.
						addbyte2 = (int)ls[5] - (int)ls[2] - 4;
						writer.Seek((int)ls[2], SeekOrigin.Begin);
						writer.Write(addbyte2);
						writer.Seek((int)ls[5], SeekOrigin.Begin);
					}
					ls[4] = writer.BaseStream.Position;
					// Same back-patching for the page: its size covers the name, the entry count
					// and every entry, including each entry's own size field.
					addbyte1 = (int)ls[4] - (int)ls[1] - 4;
					writer.Seek((int)ls[1], SeekOrigin.Begin);
					writer.Write(addbyte1);
					writer.Seek((int)ls[4], SeekOrigin.Begin);
				}
				ls[3] = writer.BaseStream.Position;
				// The story's size likewise covers its name, page count and all of its pages with
				// their size fields.
				addbyte = (int)ls[3] - (int)ls[0] - 4;
				writer.Seek((int)ls[0], SeekOrigin.Begin);
				writer.Write(addbyte);
				writer.Seek((int)ls[3], SeekOrigin.Begin);
			}
			// Any exception from here on is shown to the user; the header can then be left as the
			// reserved zero bytes.
			try{
				writer.Flush();
				// Closing the writer also closes its FileStream, which is why the file is opened
				// again to read the body back.
				writer.Close();
				stream = new FileStream(folder + "\\GameData.d",FileMode.Open);
				BinaryReader reader = new BinaryReader(stream);
				// The checksum covers every byte after the 30-byte header. Any change to the body
				// must therefore be made before this point, or the stored value will not match.
				byte[] bytes = new byte[stream.Length - 30];
				stream.Seek(30, SeekOrigin.Begin);
				reader.Read(bytes,0,bytes.Length);
				stream.Flush();
				stream.Close();
				reader.Close();
				Crc32 crc = new Crc32();
				crc.CrcAdd(bytes, bytes.Length);
				uint hashcode = crc.CrcGet();

				// FileMode.Open keeps the existing contents, so only the first 30 bytes are
				// overwritten.
				stream = new FileStream(folder + "\\GameData.d",FileMode.Open);
				writer = new BinaryWriter(stream);
				writer.Seek(0, SeekOrigin.Begin);	//定位0
				// The tag is 6 bytes long; together with the five ints and the checksum, the
				// header fills exactly the 30 reserved bytes.
				writer.Write(Encoding.UTF8.GetBytes("AVGDAT"));
				int version; int structWByte; int x; int y;
				version = 10;
				structWByte = 0;
				x = 800;
				y = 600;
				//是否打开调试模式
				// The reader takes these five ints by position, so they must keep this order and
				// stay directly after the 6-byte tag.
				foreach (int i in new int[] {version, structWByte, x, y, DEBUG}){
					writer.Write(i);
				}
				// hashcode is a uint, so it takes 4 bytes and ends the header at offset 30.
				writer.Write(hashcode);
				
				writer.Flush();
				writer.Close();
				stream.Close();
			} catch (Exception e) {
				MessageBox.Show("导出数据失败：" + e.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// stream refers to whichever FileStream was opened last when the exception was
				// raised.
				stream.Close();
			}
		}
	}
}
