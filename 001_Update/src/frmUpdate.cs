/*
 * A single-instance Windows Forms tool that reads a chosen CSV file and applies each row as an
 * add, update or delete through DictDAO. Main holds a named mutex while the form runs.
 * frmUpdate_Load sets iniFilePath, which every DictDAO and GetaManager built later receives.
 * btnUpdate_Click checks the date and file, walks the rows with the first row taken as the
 * version, and writes failed rows to a timestamped error CSV. If any row succeeded, it then
 * records the version and builds an index.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace Update
{


	/// <summary>
	/// frmUpdate の概要の説明です。
	/// </summary>
	public class frmUpdate : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblUpdateDate;
		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.TextBox txtUpdateDate;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Button btnFile;
		private System.Windows.Forms.Button btnUpdate;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Label lblMessage1;
		private System.Windows.Forms.Label lblMessage2;
		private System.Windows.Forms.Label lblMessage3;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		private System.Windows.Forms.ProgressBar progressBar1;

		/// <summary>
		/// Set in frmUpdate_Load before any button can be clicked, and passed to each DictDAO and
		/// to GetaManager in btnUpdate_Click.
		/// </summary>
		private string iniFilePath;
		/// <summary>
        /// アプリケーションのミューテックスオブジェクトです。
        /// </summary>
        private static Mutex mutexObject;

		/// <summary>
        /// アプリケーションのミューテックスの名前を格納した変数です。
        /// </summary>
        private static String strAppConstName = "UpdateApp";

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmUpdate()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.lblUpdateDate = new System.Windows.Forms.Label();
			this.lblFile = new System.Windows.Forms.Label();
			this.txtUpdateDate = new System.Windows.Forms.TextBox();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btnFile = new System.Windows.Forms.Button();
			this.btnUpdate = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.lblMessage1 = new System.Windows.Forms.Label();
			this.lblMessage2 = new System.Windows.Forms.Label();
			this.lblMessage3 = new System.Windows.Forms.Label();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			this.SuspendLayout();
			// 
			// lblUpdateDate
			// 
			this.lblUpdateDate.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Bold);
			this.lblUpdateDate.Location = new System.Drawing.Point(24, 24);
			this.lblUpdateDate.Name = "lblUpdateDate";
			this.lblUpdateDate.Size = new System.Drawing.Size(88, 14);
			this.lblUpdateDate.TabIndex = 0;
			this.lblUpdateDate.Text = "最新更新日付";
			// 
			// lblFile
			// 
			this.lblFile.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Bold);
			this.lblFile.Location = new System.Drawing.Point(24, 50);
			this.lblFile.Name = "lblFile";
			this.lblFile.Size = new System.Drawing.Size(88, 14);
			this.lblFile.TabIndex = 4;
			this.lblFile.Text = "ファイル名";
			// 
			// txtUpdateDate
			// 
			this.txtUpdateDate.Font = new System.Drawing.Font("MS UI Gothic", 10F);
			this.txtUpdateDate.Location = new System.Drawing.Point(120, 22);
			this.txtUpdateDate.Name = "txtUpdateDate";
			this.txtUpdateDate.Size = new System.Drawing.Size(90, 21);
			this.txtUpdateDate.TabIndex = 1;
			this.txtUpdateDate.Text = "";
			// 
			// txtFile
			// 
			this.txtFile.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.txtFile.Font = new System.Drawing.Font("MS UI Gothic", 10F);
			this.txtFile.Location = new System.Drawing.Point(120, 48);
			this.txtFile.Name = "txtFile";
			this.txtFile.ReadOnly = true;
			this.txtFile.Size = new System.Drawing.Size(180, 21);
			this.txtFile.TabIndex = 5;
			this.txtFile.TabStop = false;
			this.txtFile.Text = "";
			this.txtFile.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// btnFile
			// 
			this.btnFile.Location = new System.Drawing.Point(312, 48);
			this.btnFile.Name = "btnFile";
			this.btnFile.Size = new System.Drawing.Size(80, 24);
			this.btnFile.TabIndex = 6;
			this.btnFile.Text = "ファイル選択";
			this.btnFile.Click += new System.EventHandler(this.btnFile_Click);
			// 
			// btnUpdate
			// 
			this.btnUpdate.Location = new System.Drawing.Point(192, 276);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.Size = new System.Drawing.Size(96, 24);
			this.btnUpdate.TabIndex = 7;
			this.btnUpdate.Text = "アップデート";
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			// 
			// btnExit
			// 
			this.btnExit.Location = new System.Drawing.Point(296, 276);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(96, 24);
			this.btnExit.TabIndex = 8;
			this.btnExit.Text = "終了";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// lblMessage1
			// 
			this.lblMessage1.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.lblMessage1.Location = new System.Drawing.Point(40, 126);
			this.lblMessage1.Name = "lblMessage1";
			this.lblMessage1.Size = new System.Drawing.Size(344, 24);
			this.lblMessage1.TabIndex = 9;
			this.lblMessage1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lblMessage2
			// 
			this.lblMessage2.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Bold);
			this.lblMessage2.Location = new System.Drawing.Point(40, 158);
			this.lblMessage2.Name = "lblMessage2";
			this.lblMessage2.Size = new System.Drawing.Size(344, 40);
			this.lblMessage2.TabIndex = 10;
			// 
			// lblMessage3
			// 
			this.lblMessage3.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Bold);
			this.lblMessage3.Location = new System.Drawing.Point(40, 206);
			this.lblMessage3.Name = "lblMessage3";
			this.lblMessage3.Size = new System.Drawing.Size(336, 20);
			this.lblMessage3.TabIndex = 11;
			this.lblMessage3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// statusBar1
			// 
			this.statusBar1.Dock = System.Windows.Forms.DockStyle.None;
			this.statusBar1.Location = new System.Drawing.Point(8, 308);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.statusBarPanel1,
																						  this.statusBarPanel2,
																						  this.statusBarPanel3});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(404, 24);
			this.statusBar1.TabIndex = 12;
			this.statusBar1.DrawItem += new StatusBarDrawItemEventHandler(OnDrawItem);
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.Width = 120;
			// 
			// statusBarPanel2
			// 
			this.statusBarPanel2.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.statusBarPanel2.Width = 120;
			// 
			// statusBarPanel3
			// 
			this.statusBarPanel3.Width = 144;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(16, 280);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(72, 16);
			this.progressBar1.TabIndex = 13;
			// 
			// frmUpdate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(416, 334);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.lblMessage3);
			this.Controls.Add(this.lblMessage2);
			this.Controls.Add(this.lblMessage1);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.txtUpdateDate);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnUpdate);
			this.Controls.Add(this.btnFile);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.lblUpdateDate);
			this.Name = "frmUpdate";
			this.Text = "アップデート画面";
			this.Load += new System.EventHandler(this.frmUpdate_Load);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			OperatingSystem os = System.Environment.OSVersion;
			// On NT-based Windows version 5 or later, the Global\ prefix places the mutex in the
			// machine-wide namespace, so a copy started in another session also sees it.
			if (os.Platform == PlatformID.Win32NT && os.Version.Major >= 5) {
				strAppConstName = @"Global\" + strAppConstName;
			}
			try {
				// The mutex is opened or created without taking ownership; a failure here is
				// reported the same way as an instance that is already running.
				mutexObject = new Mutex(false, strAppConstName);
			} catch (ApplicationException) {
				MessageBox.Show("すでに起動しています。", "アップデート画面");
				return;
			}

			// A zero timeout tries to take ownership without waiting; false means another process
			// already holds it.
			if (!mutexObject.WaitOne(0, false)) {
				MessageBox.Show("すでに起動しています。", "アップデート画面");
				return;
			}

			// mutexObject is static, so it stays referenced while Run blocks, and ownership lasts
			// as long as the form.
			Application.Run(new frmUpdate());
		}

		/// <summary>
		/// ファイルボタンを押したときの処理
		/// </summary>
		private void btnFile_Click(object sender, System.EventArgs e)
		{
			// The file is opened only to confirm it can be read and is then closed; only its path
			// is kept in txtFile.
			System.IO.Stream stream;
			
			//OpenFileDialog クラスのインスタンスを作成
			OpenFileDialog ofd = new OpenFileDialog();
			
			//[ファイルの種類] ボックスに表示される選択肢を指定
			//指定しないとすべてのファイルが表示される
			ofd.Filter = 
				"CSV (カンマ区切り) (*.csv)|*.csv|すべてのファイル (*.*)|*.*";
			
			//[ファイルの種類] ボックスの初期値を指定
			//指定しないとすべてのファイルが表示される
			ofd.FilterIndex = 1;

			//ダイアログを表示するときにカレントディレクトリを復元
			ofd.RestoreDirectory = false;

			//既定の拡張子を指定
			ofd.DefaultExt = "csv";

			//ダイアログを表示する
			if(ofd.ShowDialog() == DialogResult.OK) 
			{
				//OKボタンがクリックされたとき
				//ファイルを読み取り専用で、選択したファイルを開く
				if ((stream = ofd.OpenFile()) != null) 
				{
					//選択されたファイル名を表示
					this.txtFile.Text = ofd.FileName;
					
					//[ファイル名] テキストボックスの文字列の最後にカーソルを移動
					txtFile.Select(txtFile.Text.Length, 0);

					//ファイルを閉じる
					stream.Close();
				}
			}
		}

		/// <summary>
		/// 終了時の処理
		/// </summary>
		private void btnExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void frmUpdate_Load(object sender, System.EventArgs e)
		{
			//最新更新日付の初期値は今日の日付を入れる
            String strIniDir = System.Windows.Forms.Application.StartupPath;
			
			// The ini file is looked up next to the executable, not in the current directory.
			iniFilePath = strIniDir + "\\Radiology.ini";
			
			DateTime dtNow = DateTime.Now;
			txtUpdateDate.Text = dtNow.ToString("yyyy/MM/dd");
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
		}

		/// <summary>
		/// アップデートボタンを押したときの処理
		/// </summary>
		private void btnUpdate_Click(object sender, System.EventArgs e)
		{
			// The trimmed text is written back, so both the parse below and addVersion use it.
			txtUpdateDate.Text = txtUpdateDate.Text.Trim();
			
			lblMessage1.Text = "";
			lblMessage2.Text = "";
			lblMessage3.Text = "";
			// The whole update runs on the UI thread, so the cleared labels only appear if they
			// are repainted before the loop starts.
			this.Refresh();

			if (txtUpdateDate.Text == "") 
			{
				MessageBox.Show("最新更新日付を入力してください。");
				txtUpdateDate.Focus();
				return;
			}

			//最新更新日付の形式チェック
			DateTime dtUpdate;
			try 
			{
				// dtUpdate is only logged; addVersion later receives the text box string, not this
				// parsed value.
				dtUpdate = DateTime.Parse(txtUpdateDate.Text);
				Console.WriteLine("UpdateDate: " + dtUpdate.ToString());
            }
			catch (Exception e2)
			{
				Console.WriteLine(e2.StackTrace);
				MessageBox.Show("最新更新日付の形式が不正です。");
				txtUpdateDate.Focus();
				return;
			}
			
			//CSVファイル名のチェック
			if (txtFile.Text == "") 
			{
				MessageBox.Show("ファイルを選択してください。");
				btnFile.Focus();
				return;
			}

			int intCountSuccess = 0;   //成功件数のカウンタ
			ArrayList arrLinesError = new ArrayList();  //エラー行を格納するリスト

			//フォルダ名を除いたファイル名
			String strFileName = txtFile.Text.Substring(txtFile.Text.LastIndexOf('\\') + 1);

			//DictDAOを格納する変数
			DictDAO dao = null;

			//カーソルを砂時計にして
			Cursor.Current = Cursors.WaitCursor;
			
			//「アップデート」「終了」を押せないように
			btnUpdate.Enabled = false;
			btnExit.Enabled = false;

			//ステータスバーに「更新中...」を表示
			statusBarPanel1.Text = "更新中...";

			try
			{
				// Each element is cast to a string array below, one per CSV line.
				object[] arrLines = CSVParser.Read(txtFile.Text, ""); 

				//プログレスバーの設定
				progressBar1.Minimum = 0;
				// One step per row plus three steps after the loop. With 10 rows, Maximum is 13,
				// the loop ends with Value 9, and the three increments take it to 12.
				progressBar1.Maximum = arrLines.Length + 3;
				progressBar1.Visible = true;
			
				//バージョンを格納する変数
				string strVersion = "";

				//CSVの中身を1件ずつデータベースに登録する
				for (int i = 0; i < arrLines.Length; i++) 
				{
					// Update progress bar
					progressBar1.Value = i;

					String [] arrLine = (String []) arrLines[i];

					//先頭行はバージョン情報
					if (i == 0) 
					{
						// The version row's first cell is passed to insert, update and addVersion;
						// this row itself is never validated or stored.
						strVersion = arrLine[0].Trim();
					}
					//空行は何もしない
					else if (arrLine.Length == 1 && arrLine[0].Trim() == "") 
					{
						// A blank line counts as neither a success nor a failure.
						continue;
					}
					//項目数オーバー
					else if (arrLine.Length > CSVConst.MAX_COLUMN_NUM) 
					{
						String[] arrLineNew = new String[4];
						arrLineNew[0] = strFileName;
						arrLineNew[1] = (i + 1).ToString();
						arrLineNew[2] = CSVConst.getStateName(arrLine[0].Trim());
						arrLineNew[3] = "項目数オーバー。";
						arrLinesError.Add(arrLineNew);

						continue;
					}
					//処理フラグの値チェック
					else if (!CSVConst.isValidState(arrLine[0].Trim())) 
					{
						String[] arrLineNew = new String[4];
						arrLineNew[0] = strFileName;
						arrLineNew[1] = (i + 1).ToString();
						arrLineNew[2] = CSVConst.getStateName(arrLine[0].Trim());
						arrLineNew[3] = "処理フラグの値が不正です。";
						arrLinesError.Add(arrLineNew);

						continue;
					}
					//辞書の1項目目のチェック
					else if (arrLine.Length < 2 || arrLine[1].Trim() == "") 
					{
						String[] arrLineNew = new String[4];
						arrLineNew[0] = strFileName;
						arrLineNew[1] = (i + 1).ToString();
						arrLineNew[2] = CSVConst.getStateName(arrLine[0].Trim());
						arrLineNew[3] = "辞書の1項目目が入力されていません。";
						arrLinesError.Add(arrLineNew);

						continue;
					}
					else
					{
						// isValidState has already accepted this flag before the value is parsed.
						int intState = int.Parse(arrLine[0].Trim());

						//Dictインスタンスを生成
						Dict dict = new Dict(arrLine); 
					
						//DictDAOのインスタンスを生成
						dao = new DictDAO(iniFilePath);
					
						//DictResultのインスタンスを生成
						DictResult result = null;
					
						//処理（追加・更新・削除）の実行
						if (intState == CSVConst.STATE_ADD) 
						{
							result = dao.insert(dict, strVersion); 
						}
						else if (intState == CSVConst.STATE_UPD) 
						{
							result = dao.update(dict, strVersion);
						}
						else if (intState == CSVConst.STATE_DEL) 
						{
							result = dao.delete(dict);
						}
					
						//処理に成功した場合は成功件数カウンタを加算し、
						//失敗した場合は、エラー行に格納する
						if (result.getResultCd() == DictResult.RESULT_SUCCESS) 
						{
							intCountSuccess ++;
						} 
						else 
						{
							String[] arrLineNew = new String[4];
							arrLineNew[0] = strFileName;
							arrLineNew[1] = (i + 1).ToString();
							arrLineNew[2] = CSVConst.getStateName(arrLine[0].Trim());
							arrLineNew[3] = result.getResultMessage();
							arrLinesError.Add(arrLineNew);
						}
					}
				}
				//辞書登録終了
				progressBar1.Value +=1;
			
				//エラー行がある場合は、エラー出力にデータを出力
				if (arrLinesError.Count > 0) 
				{
					//エラーファイル名の取得
					String strErrorFile = this.getErrorFilePath();

					//エラー行をエラーファイルに出力
					CSVParser.Write(strErrorFile, arrLinesError.ToArray(), "");

					//メッセージ
					lblMessage1.Text = "更新できなかったデータが存在します。";
					lblMessage2.Text = "エラー内容を" + strErrorFile + "に出力しました。";
					lblMessage3.Text = "成功" + intCountSuccess + "件　失敗" + arrLinesError.Count + "件";
				} 
				else 
				{
					//エラー行がない場合はエラーなしのメッセージを表示
					lblMessage1.Text = "正常に更新されました。";
					lblMessage2.Text = "";
					lblMessage3.Text = "成功" + intCountSuccess + "件　失敗" + arrLinesError.Count + "件";
				}
				progressBar1.Value +=1;

				//バージョン登録
				if(intCountSuccess > 0){
					// The version is recorded only when at least one row succeeded, so a run where
					// every row failed leaves no version entry.
					dao.addVersion(txtUpdateDate.Text, strVersion);
				}
				progressBar1.Value +=1;
			
				//成功件数が1件以上の場合
				if (intCountSuccess > 0) 
				{
					// An index failure only shows a message. Rows already stored, the version and
					// the result labels are not rolled back.
					try 
					{
						// インデックス作成を実行
						statusBarPanel1.Text = "インデックス作成中...";
						GetaManager getaManager = new GetaManager(iniFilePath);
						getaManager.createIndex();
					} 
					catch (Exception) 
					{
						MessageBox.Show("インデックスの作成に失敗しました。");
					}
				}
			}
			catch (Exception ex)
			{
				// A file that cannot be read or a database call that throws ends the update here; the
				// rows already stored stay, and the buttons below are enabled again.
				Console.WriteLine(ex.StackTrace);
				MessageBox.Show("アップデートに失敗しました。\n" + ex.Message);
			}
			finally
			{
				//プログレスバーを非表示に
				progressBar1.Visible = false;

				//ステータスバーの「更新中...」を消す
				statusBarPanel1.Text = "";

				//カーソルをもとに戻して
				Cursor.Current = Cursors.Default;
			
				//ボタンを押せる状態に戻す
				btnUpdate.Enabled = true;
				// Runs after success or failure, so the buttons are always enabled again.
				btnExit.Enabled = true;
			}
		}

		 /// <summary>
        /// 現在日時からエラーファイルのパスを取得します。
        /// </summary>
        /// <returns>エラーファイルのパス</returns>
        private String getErrorFilePath() 
		{
            String strErrorPath = System.Windows.Forms.Application.StartupPath;
			DateTime dtNow = DateTime.Now;
			// The name has one-second resolution, so two runs within the same second produce the
			// same file name.
			String errorFile = "ERROR_" + dtNow.ToString("yyyyMMddHHmmss") + ".csv";

			return strErrorPath + "\\" + errorFile;
        }

		private void OnDrawItem(Object sender, StatusBarDrawItemEventArgs sbdevent)
		{
			// Only statusBarPanel2 is OwnerDraw, so it is the only panel this event fires for.
			if(sbdevent.Panel==statusBarPanel2){
				StatusBar sb = (StatusBar)sender;
				Rectangle rect = sbdevent.Bounds;
				// The panel bounds are relative to the status bar. Adding the bar's location, (8,
				// 308), gives form coordinates, so the progress bar sits over the second panel.
				progressBar1.SetBounds(sb.Location.X + rect.X,sb.Location.Y + rect.Y, rect.Width, rect.Height);
			}
		  
		}

	}
}
