/*
 * Holds one search hit parsed from a tab-separated line: a number, a weight and up to ten words.
 * CompareTo orders hits by their first word, which is the order DictDAO's list sorting relies on.
 */
using System;

namespace Search
{
	/// <summary>
	/// 辞書データベースの検索結果を管理するクラス
	/// </summary>
	public class ResultDict : IComparable
	{
		private int no;
		private double weight;

		private string[] word = new string[10];

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="result">解析前の検索結果</param>
		public ResultDict(string result)
		{
			format(result);
		}

		/// <summary>
		/// 検索結果を解析する
		/// </summary>
		/// <param name="result">解析前の検索結果</param>
		private void format(string result)
		{
			string[] array = result.Split(new char[] { '\t' });
			for (int index = 0; index < array.Length; index++)
			{
				switch (index)
				{
					// A non-numeric first or second field leaves no or weight at 0. The continue
					// skips to the next field.
					case 0: if (!IsNumeric(array[index])) { continue; }
						no = int.Parse(array[index]);
						break;
					case 1: if (!IsNumeric(array[index])) { continue; }
						weight = double.Parse(array[index]);
						break;
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					// Fields 2 to 11 fill word[0] to word[9]. Fields beyond index 11 are ignored,
					// and slots with no field stay null.
					case 11: word[index - 2] = array[index];
						break;
					default: break;
				}
			}
		}

		public int getNo()
		{
			return this.no;
		}

		public double getWeight()
		{
			return this.weight;
		}

		public string[] getWord()
		{
			// This returns the object's own array, so changes a caller makes to it show up in this
			// result.
			return this.word;
		}

		public string getWord(int index)
		{
			return this.word[index];
		}

		private bool IsNumeric(string stTarget)
		{
			double dNum;
			return double.TryParse(stTarget,
				System.Globalization.NumberStyles.Any,
				null, out dNum);
		}


		#region IComparable メンバ

		public int CompareTo(object obj)
		{
			if (obj is ResultDict)
			{
				ResultDict p = (ResultDict)obj;

				// Only word[0] is compared, using string.CompareTo, so hits with equal first words
				// count as equal.
				return this.getWord(0).CompareTo(p.getWord(0));
			}
			else
			{
				throw new ArgumentException("object is not a ResultDict");
			}
		}

		#endregion
	}
}
