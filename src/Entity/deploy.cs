/*
 * Serializable holders for editor preferences: an add-mode number, a 16-slot custom colour array
 * and remembered character names, each paired with a colour that defaults to white.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AVGTOOL.Entity
{
    /// <summary>
    /// 常用角色名及其颜色。
    /// </summary>
    [Serializable]
    public class nameOften
    {
        public string Name = "";
        public Color NameColor = Color.White;
    }

    /// <summary>
    /// 编辑器交互配置（Data\deploy.avgdata）：添加方式、自定义颜色、常用角色名。
    /// </summary>
    [Serializable]
    public class deploy
    {
        public int AddNum = 1;
        public Color[] LongColor = new Color[16];
        public List<nameOften> List = new List<nameOften>();
    }
}
