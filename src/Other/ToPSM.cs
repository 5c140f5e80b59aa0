/*
 * Reads the saved system settings and story list through MainForm.save_hash and copies the
 * settings into a GameData. It then turns every page of every story into numeric-coded command
 * entries, and packs and saves the result, reporting each outcome in a message box. Each entry is
 * an object array of a code, the current line counter and an argument array. Within a page, each
 * Message is compared with the one before it, so background and figure layers emit entries only
 * where something changed. ConvertMsg rewrites colour escapes in dialogue text to hex form, using
 * the system text colour as the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using AVGTOOL.Entity;
using Libwhisper.Interchange.File;
namespace AVGTOOL.Other
{
    public class ToPSM
    {

        public static void ConvertToPSM()
        {

            // Both casts throw if the stored objects are missing or of another type, so the saved
            // project must already hold "System" and "StoryInfos".
            system system = (system)MainForm.save_hash.loadObject("System");
            StoryInfos stories = (StoryInfos)MainForm.save_hash.loadObject("StoryInfos");
            string path = MainForm.path;

            // GameData and GamePack are built on the same project path, and every asset path below
            // is passed through pack.GetInnername, which returns the value stored in data.
            GameData data = new GameData(path);
            GamePack pack = new GamePack(path);
            data.gameTitle = MainForm.deploy[2];


            data.titlePic = pack.GetInnername(path + "\\Graphics\\System\\" + system.TitlePic);
            data.titleBGM = pack.GetInnername(path + "\\Audio\\BGM\\" + system.TitleBGM);
            data.decisionSE = pack.GetInnername(path + "\\Audio\\SE\\" + system.EnterSE);
            data.cancelSE = pack.GetInnername(path + "\\Audio\\SE\\" + system.ErrorSE);
            data.cursorSE = pack.GetInnername(path + "\\Audio\\SE\\" + system.ChooseSE);
            data.buzzerSE = pack.GetInnername(path + "\\Audio\\SE\\" + system.WarningSE);
            data.msgboxSkin = pack.GetInnername(path + "\\Graphics\\System\\" + system.MessageSkins);
            data.namelbSkin = pack.GetInnername(path + "\\Graphics\\System\\" + system.NameSkins);
            data.buttonX = system.ButtonX;
            data.buttonY = system.ButtonY;
            data.textPosX = system.TextPoint.X;
            data.textPosY = system.TextPoint.Y;
            data.msgboxX = system.MX;
            data.msgboxY = system.MY;
            data.namePosX = system.NamePoint.X;
            data.namePosY = system.NamePoint.Y;
            data.nameLbX = system.NX;
            data.nameLbY = system.NY;
            data.textFontSize = system.FontSize;
            data.nameFontSize = system.NameSize;

            data.startBTNa = pack.GetInnername(path + "\\Graphics\\Buttons\\start_1.png");
            data.startBTNb = pack.GetInnername(path + "\\Graphics\\Buttons\\start_2.png");
            data.continueBTNa = pack.GetInnername(path + "\\Graphics\\Buttons\\continue_1.png");
            data.continueBTNb = pack.GetInnername(path + "\\Graphics\\Buttons\\continue_2.png");
            data.exitBTNa = pack.GetInnername(path + "\\Graphics\\Buttons\\exit_1.png");
            data.exitBTNb = pack.GetInnername(path + "\\Graphics\\Buttons\\exit_2.png");
            data.buttonIndex = system.ButtonIndex;
            data.nameCenter = system.Namecenter;
            data.textColor = new int[] { system.FontColor.R, system.FontColor.G, system.FontColor.B };
            data.nameColor = new int[] { system.NameColor.R, system.NameColor.G, system.NameColor.B };
            // Each channel becomes a two-digit lowercase hex pair; for example (10, 200, 255)
            // gives "0a", "c8" and "ff", so sysColor is "0ac8ff".
            string r = Convert.ToString(data.textColor[0], 16);
            string g = Convert.ToString(data.textColor[1], 16);
            string b = Convert.ToString(data.textColor[2], 16);
            if (r.Length < 2) r = "0" + r;
            if (g.Length < 2) g = "0" + g;
            if (b.Length < 2) b = "0" + b;
            string sysColor = r + g + b;
            List<object> storyData = new List<object>();
            // The output nests three levels deep: storyData holds one array per story, each story
            // holds one array per page, and each page holds its command entries.
            for (int i = 0; i < stories.List.Count; i++)
            {
                // Each story's "pageList" holds hashtables whose "id" value names the saved object
                // "page" + id.
                List<Hashtable> pageList = (List<Hashtable>)stories.List[i]["pageList"];
                //加剧情
                List<object> story = new List<object>();
                // bgm is reset per story but kept across that story's pages, so music state
                // carries from one page into the next.
                string bgm = "";
                //加场景操作指令
                for (int p = 0; p < pageList.Count; p++)
                {
                    //读取场景
                    page currentPage = (page)MainForm.save_hash.loadObject("page" + (int)pageList[p]["id"]);
                    List<object> pageCode = new List<object>();
                    int line = 0;
                    for (int op = 0; op < currentPage.List.Count; op++)
                    {
                        // prepg is null for the first message of every page, so each page starts
                        // by loading all its non-empty layers afresh.
                        AVGTOOL.Entity.Message prepg = null;
                        if (op > 0)
                        {
                            prepg = currentPage.List[op - 1];
                        }
                        AVGTOOL.Entity.Message pg = currentPage.List[op];
                        // Every message opens with a 1073 entry whose argument is 0, placed before
                        // any wait entry.
                        pageCode.Add(new object[] { 1073, line, new object[] { 0 } });
                        //加入等待
                        if (pg.Wait > 0)
                        {
                            // A wait entry is added only for a positive Wait.
                            pageCode.Add(new object[] { 1041, line, new object[] { pg.Wait } });
                        }

                        //操作行索引++
                        pageCode.Add(new object[] { 1073, line, new object[] { ++line } });
                        //加入立即执行的操作指令
                        //音乐
                        string innername = "";
                        // "(无)" and the empty string are treated differently: "(无)" emits a stop
                        // entry, while an empty string emits nothing for music.
                        if (pg.sgBGM == "(无)")
                        {
                            // The stop entry is emitted once; later "(无)" messages find bgm
                            // already "(无)" and add nothing until another track is set.
                            if (bgm != "(无)")
                            {
                                bgm = pg.sgBGM;
                                pageCode.Add(new object[] { 1022, line, new object[]{ 2000,false} });

                            }
                        }
                        else if (pg.sgBGM != "")
                        {
                            bgm = pg.sgBGM;
                            innername = pack.GetInnername(MainForm.path + "\\Audio\\BGM\\" + pg.sgBGM);
                            // Volume 70 is passed as 0.7f, followed by the constant arguments 1f
                            // and true.
                            pageCode.Add(new object[] { 1021, line, new object[] { innername, pg.BgmValue / 100f, 1f ,true} });



                        }

                        //操作行索引++
                        pageCode.Add(new object[] { 1073, line, new object[] { ++line } });

                        //声音

                        if (pg.sgSE == "(无)")
                        {
                            // Unlike music, sound has no remembered state, so every "(无)" message
                            // emits its own entry.
                            pageCode.Add(new object[] { 1031, line, new object[] { 0 } });
                        }
                        else if (pg.sgSE != "")
                        {
                            innername = pack.GetInnername(MainForm.path + "\\Audio\\SE\\" + pg.sgSE);
                            // The volume is divided by 100 as for music, but the argument list has
                            // no trailing flag.
                            pageCode.Add(new object[] { 1030, line, new object[] { innername, pg.SeValue / 100f, 1f } });

                        }

                        //操作行索引++
                        pageCode.Add(new object[] { 1073, line, new object[] { ++line } });

                        //背景图片
                        for (int c = 0; c < 3; c++)
                        {

                            // Codes 1001, 1002 and 1003 go with background slots 0, 1 and 2.
                            int[] model = new int[] { 1001, 1002, 1003 };
                            string bgp = "";
                            // bgp stays empty when this slot has no picture, so the removal entry
                            // below carries an empty name.
                            if (pg.sgBackgroundPic[c] != "")
                                bgp = pack.GetInnername(MainForm.path + "\\Graphics\\Background\\" + pg.sgBackgroundPic[c]);
                            //现在图层为空
                            if (pg.sgBackgroundPic[c] == "")
                            {
                                if (prepg != null)
                                {
                                    if (prepg.sgBackgroundPic[c] != "")
                                    {
                                        // A slot that had a picture in the previous message and is
                                        // now empty emits a 1052 entry followed by the slot's code
                                        // with an empty name. A slot that stays empty, or keeps
                                        // the same picture, emits nothing.
                                        pageCode.Add(new object[] { 1052, line, new object[] { 0 } });
                                        //移除背景
                                        pageCode.Add(new object[] { model[c], line, new object[] { bgp, pg.BackFade[c] } });
                                    }

                                }

                                //上一条指令没有
                            }
                            else if (prepg == null)
                            {
                                //立即移除上层对象
                                pageCode.Add(new object[] { 1052, line, new object[] { 0 } });
                                //加载背景
                                pageCode.Add(new object[] { model[c], line, new object[] { bgp, pg.BackFade[c] } });

                            }
                            //上一条背景图跟现在背景图不同,换图
                            else if (pg.sgBackgroundPic[c] != prepg.sgBackgroundPic[c])
                            {
                                //背景有变化需要更新对象
                                pageCode.Add(new object[] { 1052, line, new object[] { 0 } });
                                //加载背景
                                pageCode.Add(new object[] { model[c], line, new object[] { bgp, pg.BackFade[c] } });
                            }


                        }

                        //操作行索引++
                        pageCode.Add(new object[] { 1073, line, new object[] { ++line } });

                        //角色图
                        foreach (int c in new int[] { 0, 1, 2 })
                        {

                            // Codes 1011, 1012 and 1013 go with figure slots 0, 1 and 2. Figures
                            // follow the same change rules as backgrounds but add no 1052 entry.
                            int[] model = new int[] { 1011, 1012, 1013 };
                            string fgp = "";
                            if (pg.sgFigurePic[c] != "")
                                fgp = pack.GetInnername(MainForm.path + "\\Graphics\\Figure\\" + pg.sgFigurePic[c]);
                            //现在图层为空

                            if (pg.sgFigurePic[c] == "")
                            {
                                if (prepg != null)
                                {
                                    if (prepg.sgFigurePic[c] != "")
                                    {
                                        //移除对象
                                        pageCode.Add(new object[] { model[c], line, new object[] { fgp, pg.Mirror[c], pg.FigureFade[c], pg.Opacity[c] } });
                                    }
                                }

                                //上一条指令没有
                            }
                            else if (prepg == null)
                            {
                                //加载角色图片
                                pageCode.Add(new object[] { model[c], line, new object[] { fgp, pg.Mirror[c], pg.FigureFade[c], pg.Opacity[c] } });

                            }
                            else if (pg.sgFigurePic[c] != prepg.sgFigurePic[c])
                            {
                                // When one figure replaces another, the fade argument is forced to
                                // false. When the previous slot was empty, the message's own
                                // FigureFade value is used. An unchanged picture is re-emitted
                                // only if its Opacity flag differs from the previous message.
                                if (prepg.sgFigurePic[c] != "")
                                {
                                    //移除上一条对象
                                    pageCode.Add(new object[] { model[c], line, new object[] { fgp, pg.Mirror[c], false, pg.Opacity[c] } });
                                }
                                else
                                {
                                    //加载角色图片
                                    pageCode.Add(new object[] { model[c], line, new object[] { fgp, pg.Mirror[c], pg.FigureFade[c], pg.Opacity[c] } });
                                }
                            }
                            //不透明度改变
                            else if (pg.Opacity[c] != prepg.Opacity[c])
                            {
                                //加载角色图片
                                pageCode.Add(new object[] { model[c], line, new object[] { fgp, pg.Mirror[c], pg.FigureFade[c], pg.Opacity[c] } });
                            }

                        }

                        //操作行索引++
                        pageCode.Add(new object[] { 1073, line, new object[] { ++line } });




                        //引入文本
                        if (pg.sgText != "")
                        {
                            // The position code puts TextPosition in the tens and adds 1 when
                            // TextStyle is 0; for example, position 1 with style 0 gives 11, and
                            // with style 1 gives 10.
                            int pos = 0;

                            pos = pos + 10 * pg.TextPosition;
                            if (pg.TextStyle == 0) pos = pos + 1;
                            // Unlike data.nameColor, which keeps only RGB, each text entry carries
                            // the speaker colour's alpha as a fourth value.
                            int[] tempColor = new int[] { pg.NameColor.R, pg.NameColor.G, pg.NameColor.B, pg.NameColor.A };

                            // A text entry is emitted only for non-empty text, carrying the name,
                            // the converted text, the position code, speed, weather and colour.
                            pageCode.Add(new object[] { 1051, 0, new object[] { pg.Name, ConvertMsg(pg.sgText, sysColor), pos, pg.sgSpeed, pg.sgWeather, tempColor } });

                        }

                        //操作行索引++
                        pageCode.Add(new object[] { 1073, line, new object[] { ++line } });
                    }
                    //添加页说明结束操作指令
                    pageCode.Add(new object[] { 1072, line, new object[] { 0 } });

                    // After each page's last message, a 1072 entry has already closed the page's
                    // entry list.
                    story.Add(pageCode.ToArray());

                }
                storyData.Add(story.ToArray());

            }
            data.storyData = storyData.ToArray();



            // A null result from Pack is taken as success; any other string is shown as the
            // message.
            string cerr = pack.Pack(data);
            if (cerr == null) MessageBox.Show("游戏文件打包完毕！");
            else MessageBox.Show(cerr);
            // Save runs whatever Pack returned.
            cerr = data.Save();
            if (cerr == null)
                MessageBox.Show("游戏数据保存完毕！");
            else
                MessageBox.Show(cerr);
        }

        //对话信息转换
        private static string ConvertMsg(string msg, string sysColor)
        {

            // An empty message returns an empty string.
            string value = "";
            if (msg != "")
            {
                for (int i = 0; i < msg.Length; i++)
                {
                    string tt = msg[i].ToString();
                    // Only a backslash can begin a rewrite; every other character is copied
                    // unchanged at the end of the loop.
                    if (tt == "\\")
                    {
                        //\n转换为\\n避免与指令冲突
                        if (i + 1 < msg.Length && msg[i + 1].ToString() == "n")
                        {
                            // The "\n" pair is appended as it stands, and i skips the n, so the
                            // pair is never read as the start of another sequence.
                            value += "\\n"; i++; continue;
                        }


                        //处理颜色字符
                        if (i + 1 < msg.Length && msg[i + 1].ToString() == "c")
                        {
                            //非颜色语句
                            if (i + 2 >= msg.Length || msg[i + 2].ToString() != "[")
                            {
                                //将\转为\\
                                value += tt; continue;
                            }

                            //系统恢复色,直接++
                            if (i + 3 < msg.Length && msg[i + 3].ToString() == "#")
                            {
                                //这边采用了取系统色方法
                                value += tt + "c[" + sysColor + "]";
                                // "\c[#]" becomes "\c[" + sysColor + "]". The jump puts i on the
                                // character after '#', and the loop's i++ steps past it, so that
                                // character is dropped whatever it is.
                                i += 4;
                                continue;

                            }

                            int index = 0;
                            string colorRGB = "";
                            string[] cl = new string[3];
                            try
                            {
                                // Reads at most 11 characters after '[', stopping at ']'; index
                                // ends as the position of ']' counted from just after '['.
                                for (index = 0; index < 11; index++)
                                {
                                    // Reading past the end of the text throws, and the catch below
                                    // handles it.
                                    if (msg[i + index + 3].ToString() == "]") break;
                                    colorRGB += msg[i + index + 3].ToString();
                                }
                                cl = colorRGB.Split(',');
                            }
                            catch
                            {
                                // On that failure nothing is appended for the backslash, and
                                // scanning resumes at the 'c', so the rest is copied as plain
                                // text.
                                continue;
                            }
                            //处理后是十进制数，需要处理为16进制数
                            try
                            {
                                // Fewer than three comma parts, or a part that is not an integer,
                                // throws. The catch then substitutes the system colour.
                                string r = Convert.ToString(Convert.ToInt32(cl[0]), 16);
                                string g = Convert.ToString(Convert.ToInt32(cl[1]), 16);
                                string b = Convert.ToString(Convert.ToInt32(cl[2]), 16);
                                if (r.Length < 2) r = "0" + r;
                                if (g.Length < 2) g = "0" + g;
                                if (b.Length < 2) b = "0" + b;

                                // For example, "\c[255,0,16]" gives "\c[ff0010]".
                                value += tt + "c[" + r + g + b + "]";
                            }
                            catch
                            {
                                value += tt + "c[" + sysColor + "]";
                            }


                            // In that example, index is 8 at ']', so i moves 11 places to land on
                            // ']', and the loop's i++ moves past it.
                            i += index + 3;
                            continue;

                        }

                    }
                    value += tt;
                }
            }
            return value;
        }


    }
}
