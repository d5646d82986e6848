/*
 * Encodes a set of rectangles as bit strings and evaluates their layout, for use in a genetic
 * search over positions and aspect ratios. FULL_PARS reads rectangle names and areas and a cargo
 * matrix from Excel workbooks, copies the rectangles into ActiveRectList and places them at
 * random. Calc_bit_info turns each rectangle's X, Y and ratio into three 8-bit Gray-coded genes
 * joined into one chromosome. CrossingOver, Mutation and inversion then change the bits, and
 * Get_object decodes them back into rectangles. Get_object also refreshes CargoPower, isCollision
 * and inBR for the new layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using Excel = Microsoft.Office.Interop.Excel;
namespace KURSACH
{
    public class GENETIC_LA
    {
        /// <summary>
        /// Axis-aligned box given by its min and max corners, used to test two rectangles for
        /// overlap.
        /// </summary>
        public class MBR
        {
            public double xmin;
            public double ymin;
            public double xmax;
            public double ymax;
            public MBR(CRect cr)
            {
                xmin = cr.X;
                xmax = cr.X + cr.Width;
                ymin = cr.Y;
                ymax = cr.Y + cr.Height;
            }
            public bool IsValid
            {
                get
                {
                    return ((ymax >= ymin) && (xmax >= xmin));
                }
            }
            /// <summary>
            /// Builds the intersection of the two boxes and reports whether it is non-empty. The
            /// CRect passed to the constructor only creates the instance, because all four fields
            /// are overwritten. Since IsValid uses &gt;=, boxes that only share an edge or a corner
            /// count as intersecting.
            /// </summary>
            public bool Intersect(MBR m)
            {
                MBR buffer = new MBR(new CRect("test", 4));
                buffer.ymin = (Math.Max(m.ymin, ymin));
                buffer.xmin = (Math.Max(m.xmin, xmin));
                buffer.ymax = (Math.Min(m.ymax, ymax));
                buffer.xmax = (Math.Min(m.xmax, xmax));
                return buffer.IsValid;
            }
        }
        public static class greys_code
        {
            private static string[] arrayCodeGrey = new string[8];
            private static void getCodeGrey()
            {
                for (int i = 0; i < 8; i++)
                {
                    arrayCodeGrey[i] = BinStringFormat(Convert.ToString(i, 2));
                }

            }

            /// <summary>
            /// Left-pads a binary string with zeros to 8 characters, for example "101" to
            /// "00000101", so each gene has a fixed width.
            /// </summary>
            public static string BinStringFormat(string s)
            {
                if (s.Length == 8) return s;
                if (s.Length == 7) return "0" + s;
                if (s.Length == 6) return "00" + s;
                if (s.Length == 5) return "000" + s;
                if (s.Length == 4) return "0000" + s;
                if (s.Length == 3) return "00000" + s;
                if (s.Length == 2) return "000000" + s;
                return "0000000" + s;
            }
            /// <summary>
            /// Gray to binary: XORs together every right shift of the input. For example, Gray 7
            /// gives 7 ^ 3 ^ 1 = 5.
            /// </summary>
            public static byte Grey2Bin(byte num)
            {
                byte res = 0;
                while (num > 0)
                {
                    res ^= num;
                    num >>= 1;
                }

                return res;
            }

            /// <summary>
            /// Binary to Gray: each bit is XORed with the bit above it. For example, 5 (101) gives
            /// 7 (111), so neighbouring gene values differ in one bit.
            /// </summary>
            public static byte Bin2Grey(byte i)
            {
                return (byte)(i ^ (i >> 1));
            }
        }
        #region THIS_IS_VARS

        /// <summary>
        /// Containing area whose width and height set the range that X and Y genes map into.
        /// </summary>
        public BigRect br;
        /// <summary>
        /// Rectangles as read from Area1.xlsx; FULL_PARS clears it and rect_parser appends to it.
        /// </summary>
        public List<CRect> RectList = new List<CRect>();
        public List<CRect> ActiveRectList = new List<CRect>();
        public CRect br_copy;
        
        
        /// <summary>
        /// Row i, column j gives the cargo weight between active rectangles i and j. Its size must
        /// match ActiveRectList for Calc_func.
        /// </summary>
        public int[,] CargoMass;
        public double[,] DistMass;
        /// <summary>
        /// Multiplier applied to each area read from the workbook.
        /// </summary>
        private int koef = 1;
        /// <summary>
        /// Number of rectangles read, and the number of chunks transform_ChromRes cuts
        /// chromosomesResult into.
        /// </summary>
        private int kolvo = 4;
        public double CargoPower;
        public min_rect mr = new min_rect();
        public struct bitInfo
        {
            public byte Xbit;
            public byte Ybit;
            public byte RRbit;
        }
        /// <summary>
        /// Gene indices (0 to 255) for each active rectangle, filled by Calc_bit_info.
        /// </summary>
        public bitInfo[] bitsInfo;
        /// <summary>
        /// One 24-character Gray-coded string per rectangle, laid out as X gene, Y gene, ratio
        /// gene.
        /// </summary>
        public string[] chromosomes;
        /// <summary>
        /// All per-rectangle chromosomes joined in order; Mutation and inversion work on this
        /// string.
        /// </summary>
        public string chromosomesResult = null;
        public bool isCollision;
        public bool inBR;
        private static Random rnd = new Random();
        #endregion

        #region THIS_IS_FUNCS
        public GENETIC_LA(int width, int height) 
        {
            br = new BigRect(width, height);
            br_copy = new CRect(0, 0, br.Width, br.Height, Color.Black);
            
        }

        public void deepCopy(GENETIC_LA gl)
        {
            gl.ActiveRectList.Clear();
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                // Only the name and area are copied, so the target gets fresh rectangles without
                // this instance's positions. The matrices below must already exist and be at least
                // Count by Count.
                CRect datRect = new CRect(ActiveRectList[i].Name,ActiveRectList[i].S);
                gl.ActiveRectList.Add(datRect);
            }
            gl.CargoMass = new int[ActiveRectList.Count, ActiveRectList.Count];
            gl.DistMass = new double[ActiveRectList.Count, ActiveRectList.Count];
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                for (int j = 0; j < ActiveRectList.Count; j++)
                {
                    gl.CargoMass[i, j] = CargoMass[i, j];
                    gl.DistMass[i, j] = DistMass[i, j];
                }
            }
            

        }
        public void rect_parser()
        {
            
            Excel.Application excelapp = new Excel.Application();
            // Workbook is expected next to the running assembly.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)+"\\Area1.xlsx";
            Excel.Workbook sample = excelapp.Workbooks.Open(path);
            Excel.Worksheet rect_worksheet = (Excel.Worksheet)sample.Sheets[1];
            try
            {
                // Rows 2 to kolvo+1, with row 1 skipped. Column A gives the name and column B the
                // area, which must parse as an integer or Parse throws.
                for (int i = 2; i < 2 + kolvo ; i++)
                {
                    Excel.Range x = rect_worksheet.Range["B" + i, "B" + i], y = rect_worksheet.Range["A" + i, "A" + i];
                    RectList.Add(new CRect(y.Text.ToString(), Int32.Parse(x.Text) * koef));
                }
            }
            finally
            {
                sample.Close();
                excelapp.Quit();
            }
            
        }

        public void cargo_parser()
        {
            // Nothing to size the matrices by, so Excel is not opened.
            if (ActiveRectList.Count == 0)
                return;
             Excel.Application excelapp = new Excel.Application();
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Cargo1.xlsx";
            Excel.Workbook sample = excelapp.Workbooks.Open(path);
            Excel.Worksheet worksheet = (Excel.Worksheet)sample.Sheets[1];
            Excel.Range x = worksheet.Range[$"A{1}", $"N{1}{kolvo}"];
            CargoMass = new int[ActiveRectList.Count, ActiveRectList.Count];
            DistMass = new double[ActiveRectList.Count, ActiveRectList.Count];
            try
            {
                // The loop fills kolvo rows and columns, so the active list must hold at least
                // kolvo rectangles.
                for (int i = 0; i < kolvo; i++)
                {
                    for (int j = 0; j < kolvo; j++)
                    {
                        // Range indexing is 1-based from A1, so i+2 and j+2 read the block
                        // starting at B2. This skips the header row and the name column.
                        CargoMass[i, j] = Int32.Parse(x[i+2,j+2].Text.ToString());

                    }
                }
            }
            finally
            {
                sample.Close();
                excelapp.Quit();
            }
        }
        /// <summary>
        /// Order matters: To_Active needs RectList, cargo_parser sizes its matrix from
        /// ActiveRectList, and Randomize_block calls Calc_func, which reads CargoMass.
        /// </summary>
        public void FULL_PARS()
        {
            RectList.Clear();
            rect_parser();
            To_Active();
            cargo_parser();
            Randomize_block();
        }
        public void To_Active()
        {
            // Each active rectangle is a new CRect with the name and area of one in RectList, so
            // moving or reshaping it leaves RectList as it was read.
            ActiveRectList = new List<CRect>();
            foreach(CRect cr in RectList)
            {
                ActiveRectList.Add(new CRect(cr.Name, cr.S));
            }
        }

        /// <summary>
        /// Function Calc_func used for calculation Cargo Power by formula
        /// </summary>
        public void Calc_func()
        {
            CargoPower = 0;
            int N = ActiveRectList.Count;
            for (int i = 0; i < N; i++)
            {
                for (int j = 0; j < N; j++)
                {
                    double distance = Math.Sqrt(Math.Pow(ActiveRectList[i].X + ActiveRectList[i].Width / 2 - (ActiveRectList[j].X + ActiveRectList[j].Width / 2), 2) + Math.Pow(ActiveRectList[i].Y + ActiveRectList[i].Height / 2 - (ActiveRectList[j].Y + ActiveRectList[j].Height / 2), 2));
                    CargoPower += CargoMass[i, j] * distance;
                }
            }
        }
        /// <summary>
        /// Functions Calc_min_rect gets an area of Minimal bounding rectangle 
        /// </summary>
        public int Calc_min_rect(ref min_rect mr)
        {
            mr.xmin = int.MaxValue;
            mr.xmax = int.MinValue;
            mr.ymin = int.MaxValue;
            mr.ymax = int.MinValue;
            foreach (CRect rect in ActiveRectList)
            {
                if (rect.X < mr.xmin)
                {
                    mr.xmin = rect.X;
                }
                if (rect.X + rect.Width > mr.xmax)
                {
                    mr.xmax = rect.X + rect.Width;
                }
                if (rect.Y < mr.ymin)
                {
                    mr.ymin = rect.Y;
                }
                if (rect.Y + rect.Height > mr.ymax)
                {
                    mr.ymax = rect.Y + rect.Height;
                }
            }
            return (int)((mr.xmax - mr.xmin) * (mr.ymax - mr.ymin));
        }
        /// <summary>
        /// Function Randomize_block randomizes all parameter of Object
        /// </summary>
        public void Randomize_block()
        {
            // Each rectangle gets a new random shape and then a random position inside br. The
            // totals are recomputed after every rectangle, so only the values after the last one
            // reflect the whole layout.
            foreach (CRect rect in ActiveRectList)
            {
                rect.random_edge();
                rect.random_pos(br);
                Calc_func();
                Calc_min_rect(ref mr);
            }

        }
        /// <summary>
        /// Function CollisionTry tries to find Collision
        /// </summary>
        public void CollisionTry()
        {
            bool flag = false;
            for (int i = 0; i < ActiveRectList.Count; i++)
            {

                for (int j = 0; j < ActiveRectList.Count; j++)
                {
                    if (i != j)
                    {
                        CRect cr1 = ActiveRectList[i];
                        CRect cr2 = ActiveRectList[j];
                        MBR mbr1 = new MBR(cr1);
                        MBR mbr2 = new MBR(cr2);

                        if (mbr1.Intersect(mbr2))
                            flag = true;
                    }

                }
            }
            isCollision = flag;
        }
        /// <summary>
        /// One-point crossover per rectangle. Kp is drawn from 1 to length-2, so each child takes
        /// at least one bit from each parent. For example, with 24 bits and Kp = 5, child 1 is the
        /// first 5 bits of GL1 and the last 19 of GL2. One of the two children is kept at random.
        /// This instance's chromosomes must already exist with the parents' lengths, and only
        /// chromosomes is written.
        /// </summary>
        public void CrossingOver(GENETIC_LA GL1,GENETIC_LA GL2) 
        {
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                string chromo1 = GL1.chromosomes[i];
                string chromo2 = GL2.chromosomes[i];
                int Kp = rnd.Next(1, chromosomes[i].Length - 1);
                List<char> chromo1_1 = new List<char>();
                List<char> chromo2_1 = new List<char>();
                for (int j = 0; j < Kp; j++)
                {
                    chromo1_1.Add(chromo1[j]);
                    chromo2_1.Add(chromo2[j]);
                }
                for (int j = Kp; j < chromosomes[i].Length; j++)
                {
                    chromo1_1.Add(chromo2[j]);
                    chromo2_1.Add(chromo1[j]);
                }
                if (rnd.Next(2) == 0)
                    chromosomes[i] = new string(chromo1_1.ToArray());
                else
                    chromosomes[i] = new string(chromo2_1.ToArray());

            }
        }
        /// <summary>
        /// Splits each chromosome into three equal thirds and decodes each third from Gray to a
        /// byte. A third is mapped to the centre of its step, so each gene must be at most 8 bits
        /// or Convert.ToByte throws. For example, a width of 512 gives a step of 2, and gene 10
        /// gives X = 10 * 2 + 1 = 21.
        /// </summary>
        public void Get_object() // взятие параметров из Бьит диапазонов
        {
            List<char> buf = new List<char>();
            byte buf_chrom;
            double interval;
            double ratio;
            for (int i = 0; i < chromosomes.Length; i++)
            {
                buf = new List<char>();
                for (int j = 0; j < (chromosomes[i].Length / 3); j++)
                {
                    buf.Add(chromosomes[i][j]);
                }
                buf_chrom = Convert.ToByte(new String(buf.ToArray()), 2);
                buf_chrom = greys_code.Grey2Bin(buf_chrom);
                interval = getIntervals(0, br.Width, 256);
                ActiveRectList[i].X = (float)(buf_chrom * interval + interval / 2);

                buf = new List<char>();
                for (int j = chromosomes[i].Length / 3; j < (chromosomes[i].Length / 3) * 2; j++)
                {
                    buf.Add(chromosomes[i][j]);
                }
                buf_chrom = Convert.ToByte(new String(buf.ToArray()), 2);
                buf_chrom = greys_code.Grey2Bin(buf_chrom);
                interval = getIntervals(0, br.Height, 256);
                ActiveRectList[i].Y = (float)(buf_chrom * interval + interval / 2);

                buf = new List<char>();
                for (int j = chromosomes[i].Length / 3 * 2; j < chromosomes[i].Length; j++)
                {
                    buf.Add(chromosomes[i][j]);
                }
                buf_chrom = Convert.ToByte(new String(buf.ToArray()), 2);
                ratio = greys_code.Grey2Bin(buf_chrom);
                // The ratio gene covers 0.7 to 1.3 in 256 steps of 0.00234375 and is offset by 0.7
                // below.
                interval = getIntervals(0.7, 1.3, 256);
                ratio = ratio * interval + interval / 2 + 0.7;
                ActiveRectList[i].Rect_ratio = ratio;

            }
            // The layout has changed, so the cost, overlap and fit flags are refreshed from it.
            Calc_func();
            CollisionTry();
            InBR();
        }
        /// <summary>
        /// Flips each bit of chromosomesResult with chance 1 in n. With n = 1 every bit flips; with
        /// n = 24 one bit in 24 flips on average. The result is split back into per-rectangle
        /// chromosomes, but the rectangles change only when Get_object runs.
        /// </summary>
        public void Mutation(int n) // Мутация
        {
            List<char> src = new List<char> (chromosomesResult.ToCharArray());
            for (int i = 0; i < chromosomesResult.Length; i++)
            {
                if (rnd.Next(n) == 0)
                {
                    src[i] = src[i] == '1' ? '0' : '1';
                }
            }
            chromosomesResult = new string(src.ToArray());
            transform_ChromRes();
        }
        /// <summary>
        /// Cuts chromosomesResult into kolvo equal chunks of Length / kolvo characters. For
        /// example, 96 characters with kolvo = 4 give chunks 0-23, 24-47, 48-71 and 72-95.
        /// chromosomes must hold at least kolvo entries.
        /// </summary>
        public void transform_ChromRes()
        {
            List<char> src;
            for (int i = 0; i < kolvo; i++)
            {
                src = new List<char>();
                for (int j = (chromosomesResult.Length / kolvo) * i; j < (chromosomesResult.Length / kolvo) * (i+1); j++)
                {
                    src.Add(chromosomesResult[j]);
                }
                chromosomes[i] = new string(src.ToArray());
            }
        }
        /// <summary>
        /// Rotates the whole string left by a, where a runs from 1 to length-2. For example,
        /// "abcdef" with a = 2 becomes "cdefab". Bits can move across gene and rectangle
        /// boundaries.
        /// </summary>
        public void inversion() // Инверсия
        {

            int a = rnd.Next(1,chromosomesResult.Length-1);
            List<char>src = new List<char>();
            for (int i = a; i < chromosomesResult.Length; i++)
            {
                src.Add(chromosomesResult[i]);
            }
            for (int i = 0; i < a; i++)
            {
                src.Add(chromosomesResult[i]);
            }
            chromosomesResult = new string(src.ToArray());
            transform_ChromRes();
        }

        /// <summary>
        /// Maps a value onto steps of 50/8 = 6.25, rounds it and returns the 8-character Gray
        /// string. For example, 25 gives step 4, Gray 6, "00000110".
        /// </summary>
        public string get_info(double value)
        {
            return greys_code.BinStringFormat(Convert.ToString(greys_code.Bin2Grey((
                byte)Math.Round(value/getIntervals(0,50,8),0)),2));
        }
        private static double getIntervals ( int min_pos , int max_pos, int bit_length )
        {
            return ((double)max_pos - min_pos) / bit_length ;
        }
        private static double getIntervals(double min_pos, double max_pos, int bit_length)
        {
            return (max_pos - min_pos) / bit_length;
        }

        public string get_bit_info( byte val )
        {
            return greys_code.BinStringFormat(Convert.ToString(greys_code.Bin2Grey(val),2));
        } 
        /// <summary>
        /// Encoding runs in this order: positions to gene indices to Gray strings, which then fill
        /// chromosomes and chromosomesResult.
        /// </summary>
        public void Calc_bit_info()
        {
            bitsInfo = new bitInfo[ActiveRectList.Count];
            for (int i = 0; i < bitsInfo.Length; i++)
            {
                bitsInfo[i] = get_byte_info(ActiveRectList[i]);
            }
            get_chromosomes();
        }
        /// <summary>
        /// Inverse of the Get_object decoding. A value is divided by its step and rounded down to
        /// the gene whose step holds it, the one whose centre Get_object gives back; the ratio is
        /// shifted by 0.7 first.
        /// </summary>
        public bitInfo get_byte_info(CRect cr)
        {
            double interval = getIntervals(0, br.Width, 256);

            byte Xbit = (byte)Math.Floor(cr.X / interval);

            interval = getIntervals(0, br.Height, 256);
            byte Ybit = (byte)Math.Floor(cr.Y / interval);

            interval = getIntervals(0.7, 1.3, 256);

            // For example, a decoded ratio of 0.7 + 10.5 steps floors back to gene 10.
            byte RRbit = (byte)Math.Floor(((float)cr.Rect_ratio - 0.7) / interval);
            bitInfo bi;
            bi.Xbit = Xbit;
            bi.Ybit = Ybit;
            bi.RRbit = RRbit;
            return bi;
        }
        /// <summary>
        /// Function get_chromosomes used for get chromosomes from Bits
        /// </summary>
        public void get_chromosomes()
        {
            // Rebuilt from bitsInfo, so Calc_bit_info or get_byte_info must have filled it for
            // every rectangle.
            chromosomes = new string[ActiveRectList.Count];
            chromosomesResult = "";
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                chromosomes[i] +=get_bit_info(bitsInfo[i].Xbit);
                chromosomes[i] += get_bit_info(bitsInfo[i].Ybit);
                chromosomes[i] += get_bit_info(bitsInfo[i].RRbit);
                chromosomesResult += chromosomes[i];
            }
        }
        public string CHROMO_INFO()
        {
            string str = " ";
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                str += $"{i}) {chromosomes[i]}\n";
            }
            return str;
        }
        /// <summary>
        /// Builds a tab-separated table: names, then X, Y and ratio each shown with its Gray gene.
        /// bitsInfo must be filled first.
        /// </summary>
        public string INFO()
        {
            string str = " ";
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                str += ActiveRectList[i].Name+"\t";
            }
            str += '\n';
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                str += $"{ActiveRectList[i].X}-->{get_bit_info(bitsInfo[i].Xbit)}\t"; 
            }
            str += '\n';
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                str += $"{ActiveRectList[i].Y}-->{get_bit_info(bitsInfo[i].Ybit)}\t";
            }
            str += '\n';
            for (int i = 0; i < ActiveRectList.Count; i++)
            {
                str+= $"{ActiveRectList[i].Rect_ratio}-->{get_bit_info(bitsInfo[i].RRbit)}\t";
            }
            str += '\n';
            return str;
        }
        /// <summary>
        /// Function InBR checked if rectangle in bounding reactangle
        /// </summary>
        public void InBR()
        {
            float Xmin = float.MaxValue;
            float Ymin = float.MaxValue;
            float Xmax = float.MinValue;
            float Ymax = float.MinValue;
            for (int i = 0; i < ActiveRectList.Count; i++) 
            {
                if (ActiveRectList[i].X < Xmin)
                    Xmin = ActiveRectList[i].X;
                if (ActiveRectList[i].Y < Ymin)
                    Ymin = ActiveRectList[i].Y;
                if (ActiveRectList[i].X + ActiveRectList[i].Width > Xmax)
                    Xmax = ActiveRectList[i].X + ActiveRectList[i].Width;
                if (ActiveRectList[i].Y + ActiveRectList[i].Height > Ymax)
                    Ymax = ActiveRectList[i].Y + ActiveRectList[i].Height;

            }
            if ((Xmax - Xmin <= br.Width) && (Ymax - Ymin <= br.Height))
                inBR = true;
             else
                inBR = false;
               
        }
        #endregion
    }
}
