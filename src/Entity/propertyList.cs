/*
 * Holds three integers, each exposed through a get/set property named after its field with a 1
 * suffix; the constructor starts all three at zero.
 */
namespace AVGTOOL.Entity
{
    class propertyList
    {
        private int 当前选择剧情ID;

        public int 当前选择剧情ID1
        {
            get { return 当前选择剧情ID; }
            set { 当前选择剧情ID = value; }
        }
        private int 当前章节ID;

        public int 当前章节ID1
        {
            get { return 当前章节ID; }
            set { 当前章节ID = value; }
        }

        private int 对话场景数;

        public int 对话场景数1
        {
            get { return 对话场景数; }
            set { 对话场景数 = value; }
        }

        public propertyList()
        {
            this.当前选择剧情ID = 0;
            this.当前章节ID = 0;
            this.对话场景数 = 0;
        }
    }
}
