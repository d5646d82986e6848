using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Office.Interop.Excel;
namespace KURSACH
{
    /// <summary>
    /// Класс, отвечающий за работу ГЕНЕТИЧЕСКОГО АЛГОРИТМА
    /// </summary>
    public class CopyOfGENETIC_LA
    {
        private static Random rnd = new Random();
        public BigRect br;
        public CRect br_copy;
        public int[,] CargoMass;
        public double[,] DistMass;
        public double CargoPower;
        public min_rect mr;
        public bitInfo[] bitsInfo;
        public string[] chromosomes;
        public string chromosomesResult;
        public bool isCollision;
        public bool inBR;
        /// <summary>
        /// Глубокое копирование
        /// </summary>
        public void deepCopy(CopyOfGENETIC_LA gl)
        {
            // Only names and areas are copied, so positions and ratios in gl keep CRect's
            // defaults. The matrices are assumed to be at least Count×Count.
            gl.ActiveRectList.Clear();
            for (int i = 0; i < this.ActiveRectList.Count; i++)
            {
                CRect r = new CRect(this.ActiveRectList[i].Name, this.ActiveRectList[i].S);
                gl.ActiveRectList.Add(r);
            }
            gl.CargoMass = new int[this.ActiveRectList.Count, this.ActiveRectList.Count];
            gl.DistMass = new double[this.ActiveRectList.Count, this.ActiveRectList.Count];
            for (int i = 0; i < this.ActiveRectList.Count; i++)
            {
                for (int j = 0; j < this.ActiveRectList.Count; j++)
                {
                    gl.CargoMass[i, j] = this.CargoMass[i, j];
                    gl.DistMass[i, j] = this.DistMass[i, j];
                }
            }
        }
        public List<CRect> RectList = new List<CRect>();
        public List<CRect> ActiveRectList = new List<CRect>();
        /// <summary>
        /// koef scales the areas read from the sheet. kolvo is the fixed number of blocks that
        /// every parser and split assumes.
        /// </summary>
        int koef = 1, kolvo = 15;
        /// <summary>
        /// Конструктор класса генетического алгоритма
        /// </summary>
        /// <param name="width">Ширина габаритного прямоугольника</param>
        /// <param name="height">Высота габаритного прямоугольника</param>
        public CopyOfGENETIC_LA(int width, int height)
        {
            br = new BigRect(width, height);
            br_copy = new CRect(0, 0, br.Width, br.Height, Color.Black);
        }
        /// <summary>
        /// Выгрузка информации о названиях и площади составных частей судна
        /// </summary>
        public void rect_parser()
        {
            var excelApp = new Application();
            string path1 = "Area.xlsx";
            Workbook wb1 = excelApp.Workbooks.Open(path1, 0, false, 5, "", "",
                            false, XlPlatform.xlWindows, "", true,
                            false, 0, true, false, false);
            Worksheet Sheet1 = (Worksheet)wb1.Sheets[1];
            // Data starts on row 2 below the header. Exactly kolvo rows are read, and a
            // non-numeric area in column B makes Int32.Parse throw; the workbook and Excel are
            // closed all the same.
            try
            {
                for (int i = 2; i < 2 + kolvo; i++)
                {
                    Range cell_area = Sheet1.Range["B" + i.ToString(), "B" + i.ToString()];
                    Range cell_rectname = Sheet1.Range["A" + i.ToString(), "A" + i.ToString()];
                    RectList.Add(new CRect(cell_rectname.Text.ToString(), Int32.Parse(cell_area.Text) * koef));
                }
            }
            finally
            {
                wb1.Close();
                excelApp.Quit();
            }
        }
        /// <summary>
        /// Выгрузка информации о весовых связях между составными частями
        /// </summary>
        public void cargo_parser()
        {
            // Weights are read only after To_Active has filled the active list, because the matrix
            // sizes come from it.
            if (ActiveRectList.Count != 0)
            {
                var excelApp = new Application();
                string path = "Cargo.xlsx";
                Workbook wb = excelApp.Workbooks.Open(path, 0, false, 5, "", "",
                                false, XlPlatform.xlWindows, "", true,
                                false, 0, true, false, false);
                Worksheet Sheet = (Worksheet)wb.Sheets[1];
                // The range starts at row 1 and column A. The indices below start at +2, which
                // skips the header row and the name column of the weight table.
                Range cell_mass = Sheet.Range["A" + 1, "N" + 1 + kolvo];

                CargoMass = new int[ActiveRectList.Count, ActiveRectList.Count];
                DistMass = new double[ActiveRectList.Count, ActiveRectList.Count];
                // The loops run to kolvo rather than ActiveRectList.Count, so the matrix must hold
                // at least kolvo blocks or indexing goes out of range.
                try
                {
                    for (int i = 0; i < kolvo; i++)
                        for (int j = 0; j < kolvo; j++)
                            CargoMass[i, j] = Int32.Parse(cell_mass[i + 2, j + 2].Text);
                }
                finally
                {
                    wb.Close();
                    excelApp.Quit();
                }
            }
        }
        /// <summary>
        /// Заполнение единого пула данных и отправка запроса на генерацию судна
        /// </summary>
        public void FULL_PARS()
        {
            // The order matters. The areas are loaded, copied into the active list, the weights
            // are sized from that list, and only then are the blocks placed at random.
            RectList.Clear();
            rect_parser();
            To_Active();
            cargo_parser();
            Randomize_block();
        }
        /// <summary>
        /// Копирование в список активных объектов, для последующего изменения, без порчи основной информации
        /// </summary>
        public void To_Active()
        {
            ActiveRectList = new List<CRect>();
            foreach (var item in RectList)
                ActiveRectList.Add(new CRect(item.Name, item.S));
        }
        /// <summary>
        /// Вычисление функции со всеми связями весовых категорий и расступояний между прямоугольниками
        /// </summary>
        public void Calc_func()
        {
            CargoPower = 0;
            int size = ActiveRectList.Count;
            for (int i = 0; i < size; i++)
                for (int j = 0; j < size; j++)
                {
                    // Centre-to-centre Euclidean distance, with the halving done on the operand
                    // types of CRect. Both orders of each pair (i,j and j,i) are added, and a
                    // block's pair with itself adds zero.
                    double distForRect = Math.Sqrt(Math.Pow((double)(ActiveRectList[i].X + ActiveRectList[i].Width / 2 - (ActiveRectList[j].X + ActiveRectList[j].Width / 2)), 2)
                            + Math.Pow((double)(ActiveRectList[i].Y + ActiveRectList[i].Height / 2 - (ActiveRectList[j].Y + ActiveRectList[j].Height / 2)), 2));
                    CargoPower += CargoMass[i, j] * distForRect;
                }
        }
        /// <summary>
        /// Определение габаритного прямоугольника
        /// </summary>
        public int Calc_min_rect(ref min_rect mr)
        {
            mr.xmin = Int32.MaxValue;
            mr.xmax = Int32.MinValue;
            mr.ymin = Int32.MaxValue;
            mr.ymax = Int32.MinValue;
            foreach (var item in ActiveRectList)
            {
                if (item.X < mr.xmin)
                    mr.xmin = item.X;
                if (item.X + item.Width > mr.xmax)
                    mr.xmax = item.X + item.Width;
                if (item.Y < mr.ymin)
                    mr.ymin = item.Y;
                if (item.Y + item.Height > mr.ymax)
                    mr.ymax = item.Y + item.Height;
            }
            // Returns the area of the box that encloses every block. On an empty list the minimum
            // and maximum sentinels give an overflowing difference.
            return (int)((mr.xmax - mr.xmin) * (mr.ymax - mr.ymin));
        }
        /// <summary>
        /// Случайное распределение прямоугольников
        /// </summary>
        public void Randomize_block()
        {
            foreach (var item in ActiveRectList)
            {
                item.random_edge();
                item.random_pos(br);
                Calc_func();
                Calc_min_rect(ref mr);
            }
        }
        /// <summary>
        /// Опыты на столкновения
        /// </summary>
        public void CollisionTry()
        {
            bool flag = false;
            for (int i = 0; i < ActiveRectList.Count; i++)
                for (int j = 0; j < ActiveRectList.Count; j++)
                {
                    if (i != j)
                    {
                        CRect a = ActiveRectList[i];
                        CRect b = ActiveRectList[j];
                        MBR a1 = new MBR(a);
                        MBR a2 = new MBR(b);
                        // Each unordered pair is tested twice. Edges that only touch also count as
                        // a collision, because IsValid accepts a crossing of zero width.
                        if (a1.Intersect(a2))
                            flag = true;
                    }
                }
            isCollision = flag;
        }
        public class MBR
        {
            public double xmin, ymin, xmax, ymax;
            public MBR(CRect cr)
            {
                xmin = cr.X;
                xmax = cr.X + cr.Width;
                ymin = cr.Y;
                ymax = cr.Y + cr.Height;
            }
            public bool IsValid
            {
                get { return ymax >= ymin && xmax >= xmin; }
            }
            public bool Intersect(MBR m)
            {
                // The constructor's values are overwritten at once by the initializer. The dummy
                // CRect only exists to satisfy the constructor.
                MBR cross = new MBR(new CRect("test", 4))
                {
                    ymin = Math.Max(m.ymin, this.ymin),
                    xmin = Math.Max(m.xmin, this.xmin),
                    ymax = Math.Min(m.ymax, this.ymax),
                    xmax = Math.Min(m.xmax, this.xmax)
                };
                return cross.IsValid;
            }

        }
        /// <summary>
        /// Проверка расположения в габаритном прямоугольнике
        /// </summary>
        public void InBR()
        {
            float min_x = float.MaxValue, min_y = float.MaxValue, max_x = float.MinValue, max_y = float.MinValue;
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                if (ActiveRectList[i].X < min_x)
                    min_x = ActiveRectList[i].X;
                if (ActiveRectList[i].Y < min_y)
                    min_y = ActiveRectList[i].Y;
                if (ActiveRectList[i].X + ActiveRectList[i].Width > max_x)
                    max_x = ActiveRectList[i].X + ActiveRectList[i].Width;
                if (ActiveRectList[i].Y + ActiveRectList[i].Height > max_y)
                    max_y = ActiveRectList[i].Y + ActiveRectList[i].Height;
            }
            // The flag is true when the spread of the blocks fits within br's width and height.
            // The check looks at spread only, not at an offset from the origin.
            inBR = !(max_x - min_x > br.Width || max_y - min_y > br.Height);
        }
        /// <summary>
        /// Реализация кроссинговера
        /// </summary>
        /// <param name="GL1"> Входные особи</param>
        /// <param name="GL2"> Входные особи</param>
        public void CrossingOver(CopyOfGENETIC_LA GL1, CopyOfGENETIC_LA GL2)
        {
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                string swap = GL1.chromosomes[i];
                string swap2 = GL2.chromosomes[i];
                // The cut point is taken from this instance's chromosome length, so GL1 and GL2
                // must have chromosomes at least that long. The cut is never at position 0, so
                // each child takes at least one leading character from one parent.
                int rndnumber = rnd.Next(1, chromosomes[i].Length - 1);
                List<char> list2 = new List<char>();
                List<char> list3 = new List<char>();
                for (int j = 0; j < rndnumber; j++)
                {
                    list2.Add(swap[j]);
                    list3.Add(swap2[j]);
                }
                for (int j = rndnumber; j < chromosomes[i].Length; j++)
                {
                    list2.Add(swap2[j]);
                    list3.Add(swap[j]);
                }

                // Only one of the two complementary children is kept per block, chosen with equal
                // chance.
                if (rnd.Next(2) == 0)
                    chromosomes[i] = new string(list2.ToArray());
                else
                    chromosomes[i] = new string(list3.ToArray());
            }
        }
        /// <summary>
        /// Перевод в кодировку Грея + получение новых значений координат и габаритного размера
        /// </summary>
        public void Get_object()
        {
            List<char> list = new List<char>();
            for (int j = 0; j < chromosomes.Length; j++)
            {
                list = new List<char>();
                for (int i = 0; i < chromosomes[j].Length / 3; i++)
                    list.Add(chromosomes[j][i]);
                // Each chromosome is three equal Gray-coded fields: X, Y and aspect ratio. This
                // field is the first third, e.g. bits 0 to 7 of a 24-character chromosome.
                byte xx = Convert.ToByte(new string(list.ToArray()), 2);
                xx = greys_code.Grey2Bin(xx);
                double length = getIntervals(0, br.Width, 256);
                // The decoded step index is mapped to the centre of its cell. With a width of 512,
                // one step is 2, so index 10 gives 10*2+1 = 21.
                ActiveRectList[j].X = (float)(xx * length + length / 2);

                list = new List<char>();
                for (int i = chromosomes[j].Length / 3; i < chromosomes[j].Length / 3 * 2; i++)
                    list.Add(chromosomes[j][i]);
                xx = Convert.ToByte(new string(list.ToArray()), 2);
                xx = greys_code.Grey2Bin(xx);
                length = getIntervals(0, br.Height, 256);
                ActiveRectList[j].Y = (float)(xx * length + length / 2);

                list = new List<char>();
                for (int i = chromosomes[j].Length / 3 * 2; i < chromosomes[j].Length; i++)
                    list.Add(chromosomes[j][i]);
                // The third field holds the aspect ratio in the range 0.7 to 1.3. It is kept as a
                // double so that the 0.7 offset added below is not truncated.
                double yy = Convert.ToByte(new string(list.ToArray()), 2);
                yy = greys_code.Grey2Bin((byte)yy);
                length = getIntervals(0.7, 1.3, 256);
                // Example: index 128 gives 128*0.00234375 + 0.001171875 + 0.7 ≈ 1.0012.
                yy = yy * length + length / 2 + 0.7;
                ActiveRectList[j].Rect_ratio = yy;
            }
            // The score, overlap flag and fit flag are recomputed only after every block has taken
            // its decoded values, because each of them reads all the blocks together.
            Calc_func();
            CollisionTry();
            InBR();
        }
        /// <summary>
        /// Мутация на основе результирующей хромосомы
        /// </summary>
        /// <param name="n">Вероятность = 1/n</param>
        public void Mutation(int n)
        {
            // Each bit flips independently with probability 1/n. The per-block chromosomes are
            // then rebuilt from the mutated result.
            List<char> list = new List<char>(chromosomesResult.ToCharArray());
            for (int i = 0; i < chromosomesResult.Length; i++)
            {
                if (rnd.Next(n) == 0)
                    list[i] = list[i] == '1' ? '0' : '1';
            }
            chromosomesResult = new string(list.ToArray());
            transform_ChromRes();
        }
        /// <summary>
        /// Перевод результирующей хромосомы в хромосомы для каждого блока
        /// </summary>
        public void transform_ChromRes()
        {
            List<char> list = new List<char>();
            for (int j = 0; j < kolvo; j++)
            {
                list = new List<char>();
                // The combined chromosome is split into kolvo slices of equal length. Any leftover
                // characters from integer division are ignored. chromosomes must already hold at
                // least kolvo entries.
                for (int i = chromosomesResult.Length / kolvo * j; i < chromosomesResult.Length / kolvo * (j + 1); i++)
                    list.Add(chromosomesResult[i]);
                chromosomes[j] = new string(list.ToArray());
            }
        }
        /// <summary>
        /// Пара случайным образом поменяных генов местами
        /// </summary>
        public void inversion()
        {
            // The split point lies between 1 and Length-2. Swapping the two pieces therefore
            // always moves at least one character. Every gene position shifts, including across
            // block boundaries.
            int rndNumber = rnd.Next(1, chromosomesResult.Length - 1);
            List<char> list = new List<char>();
            for (int i = rndNumber; i < chromosomesResult.Length; i++)
                list.Add(chromosomesResult[i]);
            for (int i = 0; i < rndNumber; i++)
                list.Add(chromosomesResult[i]);

            chromosomesResult = new string(list.ToArray());
            transform_ChromRes();
        }
        /// <summary>
        /// Получение информации о значении будущей хромосомы
        /// </summary>
        public string get_info(double value)
        {
            // The value is quantised to eight steps over 0 to 50. One step is 6.25, so 25 gives
            // index 4, Gray code 6, and the string 00000110.
            return greys_code.BinStringFormat
                (Convert.ToString(greys_code.Bin2Grey((byte)(Math.Round(value / getIntervals(0, 50, 8), 0))), 2));
        }
        /// <summary>
        /// Вычисление шага значения для границ анализа целочисленных величин
        /// </summary>
        static double getIntervals(int min_pos, int max_pos, int bit_length)
        {
            return ((double)max_pos - min_pos) / bit_length;
        }
        /// <summary>
        /// Вычисление шага значения для границ анализа действительных чисел
        /// </summary>
        static double getIntervals(double min_pos, double max_pos, int bit_length)
        {
            return (max_pos - min_pos) / bit_length;
        }
        /// <summary>
        /// Поулчение значения хромосомы на основе трех случайным образом сгенерированных чисел
        /// </summary>
        public string get_bit_info(byte val)
        {
            return greys_code.BinStringFormat
                               (Convert.ToString(greys_code.Bin2Grey(val), 2));
        }
        /// <summary>
        /// Передача трех значений в хромосому
        /// </summary>
        public void Calc_bit_info()
        {
            bitsInfo = new bitInfo[ActiveRectList.Count];
            for (int i = 0; i < bitsInfo.Length; i++)
                bitsInfo[i] = get_byte_info(ActiveRectList[i]);
            get_chromosomes();
        }
        /// <summary>
        /// Получение значения трех случайных чисел на основе габаритов
        /// </summary>
        public bitInfo get_byte_info(CRect cr)
        {
            bitInfo a;
            double length;
            //Преобразование Х
            length = getIntervals(0, br.Width, 8 * 32);
            // With 256 steps across the width, X is quantised to one byte: rounded down to the
            // step that holds it, whose centre Get_object gives back. X equal to br.Width gives
            // 256, which the byte cast turns into 0.
            byte xx = (byte)Math.Floor(cr.X / length);
            a.Xbit = xx;
            //Преобразование Y
            length = getIntervals(0, br.Height, 8 * 32);
            byte yy = (byte)Math.Floor(cr.Y / length);
            a.Ybit = yy;
            //Преобразование Формата прямоугольника
            length = getIntervals(0.7, 1.3, 8 * 32);
            // The ratio is shifted by 0.7 before it is divided by the step, the offset Get_object
            // adds back when decoding.
            byte rr = (byte)Math.Floor(((float)cr.Rect_ratio - 0.7) / length);
            a.RRbit = rr;
            return a;
        }
        /// <summary>
        /// Получение значения будущей Хромосомы
        /// </summary>
        public void get_chromosomes()
        {
            chromosomes = new string[ActiveRectList.Count];
            chromosomesResult = "";
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                chromosomes[i] += get_bit_info(bitsInfo[i].Xbit);
                chromosomes[i] += get_bit_info(bitsInfo[i].Ybit);
                chromosomes[i] += get_bit_info(bitsInfo[i].RRbit);
                // chromosomesResult is emptied above, so it holds this call's chromosomes alone.
                chromosomesResult += chromosomes[i];
            }
        }
        public string CHROMO_INFO()
        {
            string res = " ";
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                res += i + ") " + chromosomes[i] + "\n";
            }
            return res;
        }
        public string INFO()
        {
            string res = " ";
            for (int i = 0; i < ActiveRectList.Count; i++)
                res += ActiveRectList[i].Name + "\t";
            res += "\n";
            for (int i = 0; i < ActiveRectList.Count; i++)
                res += ActiveRectList[i].X + "-->" + get_bit_info(bitsInfo[i].Xbit) + "\t";
            res += "\n";
            for (int i = 0; i < ActiveRectList.Count; i++)
                res += ActiveRectList[i].Y + "-->" + get_bit_info(bitsInfo[i].Ybit) + "\t";
            res += "\n";
            for (int i = 0; i < ActiveRectList.Count; i++)
                res += ActiveRectList[i].Rect_ratio + "-->" + get_bit_info(bitsInfo[i].RRbit) + "\t";
            res += "\n";
            return res;
        }
        /// <summary>
        /// Класс со свойствами информации хромосомы
        /// </summary>
        public struct bitInfo
        {
            public byte Xbit;
            public byte Ybit;
            public byte RRbit;
        }
        /// <summary>
        /// Класс для получения значения в коде Грея
        /// </summary>
        public static class greys_code
        {
            static string[] arrayCodeGrey = new string[8];

            static void getCodeGrey()
            {
                for (int i = 0; i < 8; i++)
                    arrayCodeGrey[i] = BinStringFormat(Convert.ToString(i, 2));
            }
            #region Преобразование в другой формат
            public static string BinStringFormat(string s)
            {
                // Left-pads a binary string to 8 characters. Strings longer than 8 fall through to
                // the final branch and still get seven zeros.
                if (s.Length == 8)
                    return s;
                if (s.Length == 7)
                    return "0" + s;
                if (s.Length == 6)
                    return "00" + s;
                if (s.Length == 5)
                    return "000" + s;
                if (s.Length == 4)
                    return "0000" + s;
                if (s.Length == 3)
                    return "00000" + s;
                if (s.Length == 2)
                    return "000000" + s;
                else
                    return "0000000" + s;
            }
            #region Перевод в нормальный формат
            public static byte Grey2Bin(byte num)
            {
                byte mask = 0;

                // Prefix XOR of all the right shifts turns a Gray code back into binary. Example:
                // Gray 6 (110) gives 6^3^1 = 4.
                for (; num > 0; num >>= 1)
                    mask ^= num;

                return mask;
            }
            #endregion
            #region Перевод в грей
            public static byte Bin2Grey(byte i)
            {
                // Adjacent values differ in exactly one bit, so a single-bit mutation moves the
                // value to a nearby one.
                return (byte)(i ^ (i >> 1));
            }
            #endregion
            #endregion
        }
    }
}
