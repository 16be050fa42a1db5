/*
 * Runs the main window of a desktop tool that drives a USB HID tag reader: it reads and deletes
 * stored animal tag records and comparison records, changes reader settings and text fields, and
 * moves whole files to and from the device. Every exchange is one 64-byte report built by
 * USBSendBuff: a 0x03 lead byte, a command code from COMM, a payload length and up to 61 payload
 * bytes. USBReadBuff then takes the reply, which the callers accept only when byte 0 is 0x04 and
 * byte 1 echoes the command. USBSendBuff takes device_lock and USBReadBuff releases it, so each
 * send must be followed by a read on the same thread. Long loops run on background threads and
 * post grid rows and progress through the Dispatcher, while the click handlers fill the shared
 * fields those threads read when they start. Grid rows can be saved to and loaded from .xls
 * workbooks with NPOI, and an ini file supplies the window's texts and the chosen language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DormeLix
{
    #region using 

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using NPOI.HSSF.UserModel;
    using NPOI.HPSF;
    using NPOI.POIFS.FileSystem;
    using NPOI.Util;
    using Microsoft.Win32;
    using System.IO;
    using System.Threading;
    using NPOI.SS.UserModel;
    using System.Windows.Threading;
    using System.Diagnostics;
    using System.Windows.Resources;
    using HIDInterface;
    using Array = System.Array;

    #endregion

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region comm public value
        /// <summary>
        /// Created in the signalled state, so the first wait on it would pass at once.
        /// </summary>
        static AutoResetEvent oneResetEvent = new AutoResetEvent(true);

        /// <summary>
        /// USB 指令集
        /// </summary>
        public enum COMM
        {
            /// <summary>
            /// Each value is the byte placed at position 1 of an outgoing report, and the reply to
            /// it is accepted only when its byte 1 holds the same value.
            /// </summary>
            TEST = 0x00,
            READER_ONE_ANIMAL_DATA = 0x01,
            READER_ALL_ANIMAL_DATA = 0x02,
            INQUIRE = 0x03,
            DELETE_DATA = 0x04,
            SET_TIMER = 0x05,
            READER_COMPARED = 0x06,
            DELETE_COMPARED = 0x07,
            INQUIRE_COMPARED = 0x08,
            READER_SETTING_INFO = 0x09,
            SET_SETTING_INFO = 0x0A,
            READER_DEVIRE_INFO = 0X0B,
            SET_DEVIRE_INFO = 0x0C,
            READER_ENCRYPTION = 0x0D,
            SET_ENCRYPTION = 0x0E,
            READER_PASSWORD = 0x0F,
            SET_PASSWORD = 0x10,
            DOWNLOAD_FILE_START = 0x11,
            DOWNLOAD_FILE = 0x12,
            DOWNLOAD_FILE_END = 0x13,
            READING_FILE_START = 0x14,
            READING_FILE = 0x15,
            READING_FILE_END = 0x16,
            SETTING_SN = 0x17,
            READING_SN = 0x18,
            SET_FACTORY = 0x19,
            READING_BLUETOOTHNAME = 0x1A,
            SETTING_BLUETOOTHNAME = 0x1B,
            READING_BLUETOORHMAC = 0x1C,
            DOWNLOAD_COMPARED = 0x1D,
            WRITE_BRAND = 0x1E,
            READ_BRAND = 0x1F,
            WRITE_MODEL = 0x20,
            READ_MODEL = 0x21,
            WRITE_ABOUT = 0x22,
            READ_ABOUT = 0x23,
            WRITE_DATATIME = 0x24,
            READ_DATATIME = 0x25,
            READBASE = 0x26,//读取卡号使能
            WRITEBASE = 0x27,//写卡号使能
            OPENKEYBORD = 0x28,//打开键盘模式
            CLOSEKEYBORD = 0x29,//关闭键盘模式
           
        }

        #endregion

        #region definition value

        /// <summary>
        /// USB读卡器句柄
        /// </summary>
         HIDDevice.interfaceDetails[] devices;
        /// <summary>
        /// Opened by ConnetDevice and used by every USBSendBuff and USBReadBuff call, from the UI
        /// thread and from the worker threads alike.
        /// </summary>
        HIDDevice device;

        /// <summary>
        /// 设备收发锁
        /// </summary>
        readonly object device_lock = new object();

        /// <summary>
        /// 卡储存最大数量
        /// </summary>
        int card_maxnumber;

        /// <summary>
        /// 开始读卡编号
        /// </summary>
        int card_startreadnumber;

        /// <summary>
        /// 结束读卡编号
        /// </summary>
        int card_endreadnumber;


        /// <summary>
        /// 比对信息读取数量
        /// </summary>
        int card_endeadcomparednumber;

        /// <summary>
        /// Count of grid rows taken by down_compared_btn_Click. downloadcompared_threader uses it
        /// as the loop bound and as the largest index it reads from DownloadComplaredList.
        /// </summary>
        int DownloadComplaredLen;

        /// <summary>
        /// 下载比对信息列表（界面线程取得）
        /// </summary>
        AnimalID[] DownloadComplaredList;

        /// <summary>
        /// Set by the download and read handlers just before a worker thread starts, and read by
        /// that thread as its first step.
        /// </summary>
        FileStream fs;

        /// <summary>
        /// 是否连接设备标志
        /// </summary>
        public bool device_connet_flag = false;

        /// <summary>
        /// 编码方式
        /// </summary>
        int encryption_moder = 0;

        /// <summary>
        /// 下载文件类型
        /// </summary>
        byte file_type = 1 ;
        #endregion

        #region window function
        /// <summary>
        /// The window shows the control page first, and the About texts come from InitFile.ini when
        /// that file exists.
        /// </summary>
        public MainWindow()
        {
            // Runs before ConnetDevice, because a successful handshake sets
            // connetdevice_btn.Foreground and that control only exists once the XAML has loaded.
            InitializeComponent();
            ConnetDevice();   //连接设备

            //初始化界面
            Control_page.Visibility = Visibility.Visible;
            Setting_page.Visibility = Visibility.Hidden;
            infomation_page.Visibility = Visibility.Hidden;
            about_page.Visibility = Visibility.Hidden;

            //读取历史配置，进行界面初始化
            try
            {
                // The ini path is relative, so it resolves against the process's current
                // directory.
                IniFilesHelp.IniFiles ini = new IniFilesHelp.IniFiles("./InitFile.ini");  
                if(ini.ExistINIFile())
                {
                    company_name.Text = ini.IniReadvalue("info", "companyname");                //标题-公司名称
                    company_addres.Text = ini.IniReadvalue("info", "companyaddres");            //标题-公司网址
                    company_name_lab.Content = ini.IniReadvalue("info", "companynamelab");      //关于-公司名称
                    company_app_name_lab.Content = ini.IniReadvalue("info", "companyappnamelab");//关于-公司APP名称
                    company_addre_lab.Content = ini.IniReadvalue("info", "companyaddrelab");    //关于-公司地址
                    company_telephone_lab.Content = ini.IniReadvalue("info", "companytelephonelab");//关于-公司电话
                    company_mail_lab.Content = ini.IniReadvalue("info", "companymaillab");      //关于-公司邮箱
                    compary_url_lab.Content = ini.IniReadvalue("info", "companyurllab");        //关于-公司网址
                    compary_app_lab.Content = ini.IniReadvalue("info", "companyapplab");        //关于-公司APP描述
                    // If either conversion throws, the empty catch swallows it, and the texts
                    // already read above stay in place.
                    int index = Convert.ToInt32(ini.IniReadvalue("config", "about"));           //通用-关于
                    index = Convert.ToInt32(ini.IniReadvalue("config", "language"));            //通用-默认使用语言

                }

            }
            catch (Exception)
            {

            }
            
        }

        /// <summary>
        ///  连接或断开设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Works as a toggle. When connected, it closes the device only if the button shows the
            // green brush. When not connected, it runs the full search and handshake again.
            if (device_connet_flag)
            {
                // Compared by reference against the same static brush that ConnetDevice assigns,
                // so only the brush set in code matches.
                if (connetdevice_btn.Foreground == System.Windows.Media.Brushes.Green)
                {
                    device_connet_flag = false;
                    device.close();
                    connetdevice_btn.Foreground = System.Windows.Media.Brushes.Red;
                }
            }
            else
            {
                ConnetDevice();
            }
           
        }

        /// <summary>
        /// 掳取设备
        /// </summary>
        void ConnetDevice()
        {
            // The flag is cleared before the search, so a failed search leaves the window
            // disconnected. The first matching device that answers the test handshake wins.
            device_connet_flag = false;
            devices = HIDDevice.getConnectedDevices();
            for (int i = 0; i < devices.Length; i++)
            {
                // Only this vendor and product ID pair is tried. Any other HID device is skipped
                // without being opened.
                if (devices[i].VID == 0x28E9 && devices[i].PID == 0x028B)
                {
                    int sn = devices[i].serialNumber;
                    device = new HIDDevice(devices[i].VID, devices[i].PID, (ushort)sn, false);

                    // The test payload is four bytes. The reply must carry a length of 2 followed
                    // by the bytes 0x4F 0x4B, the same acknowledgement pair the other commands
                    // check.
                    byte[] sendbuff = new byte[] { 0x54, 0x65, 0x73, 0x54 };
                    USBSendBuff((byte)COMM.TEST, sendbuff.Length, sendbuff);
                    byte[] readbuf = USBReadBuff();

                    // When a matching device gives no valid reply, the loop goes on to the next
                    // entry, and device keeps referring to the last one opened.
                    if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.TEST && readbuf[2] == 0x02
                          && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
                    {
                        device_connet_flag = true;
                        connetdevice_btn.Foreground = System.Windows.Media.Brushes.Green;
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// usb HID 发送数据包
        /// </summary>
        /// <param name="comm">通讯指令</param>
        /// <param name="len">数据长度</param>
        /// <param name="data">数据指针</param>
        void USBSendBuff(byte comm, int len, Byte[] data)
        {
            // The lock is held until USBReadBuff has taken the reply, so another thread's command
            // cannot come between a command and its reply.
            Monitor.Enter(device_lock);
            // Report layout: byte 0 is 0x03, byte 1 is the command, byte 2 is the payload length
            // and the payload starts at byte 3. For example, INQUIRE with the 7-byte text
            // "Inquiry" produces 03 03 07 followed by those seven bytes, and the rest of the
            // report is zero.
            try
            {
                // A new array is zero-filled, so the bytes after the payload always go out as
                // zeros.
                Byte[] USB_Write_Buffer = new byte[64];
                USB_Write_Buffer[0] = 0x03;
                USB_Write_Buffer[1] = comm;
                // A longer payload is cut to the 61 bytes that fit, so the command still goes out
                // and its reply comes back.
                len = Math.Min(len, USB_Write_Buffer.Length - 3);
                USB_Write_Buffer[2] = Convert.ToByte(len);
                // If data holds fewer than len bytes, Array.Copy throws. The catch swallows the
                // error, nothing is written, and the lock stays held until USBReadBuff releases
                // it.
                Array.Copy(data, 0, USB_Write_Buffer, 3, len);
                device.write(USB_Write_Buffer);

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// usb HID 读取回复，并放开 USBSendBuff 取得的锁
        /// </summary>
        /// <returns>回复数据包</returns>
        byte[] USBReadBuff()
        {
            // Must be called on the thread that called USBSendBuff, because only the thread
            // holding a Monitor may exit it. The finally releases the lock even if read throws,
            // and the exception then passes up to the caller.
            try
            {
                return device.read();
            }
            finally
            {
                Monitor.Exit(device_lock);
            }
        }

        /// <summary>
        /// 鼠标左键拖动时间处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WinMove_LaftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is valid only while the left mouse button is down, so the check guards the
            // call.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// 软件最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_mi_click(object sender, RoutedEventArgs e) { this.WindowState = WindowState.Minimized; }

        /// <summary>
        /// 软件大小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_max_clik(object sender, RoutedEventArgs e) { this.WindowState = (WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized; }

        /// <summary>
        /// 软件退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_close_clik(object sender, RoutedEventArgs e) { this.Close(); }

        /// <summary>
        /// 点击控制按钮切换控制界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_clik(object sender, RoutedEventArgs e)
        {
            // Each page handler shows one of the four pages and hides the other three.
            Control_page.Visibility = Visibility.Visible;
            Setting_page.Visibility = Visibility.Hidden;
            infomation_page.Visibility = Visibility.Hidden;
            about_page.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 点击设置按钮切换设置界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Setting_clik(object sender, RoutedEventArgs e)
        {
            // The page switches before the connection check, so the settings page opens even
            // without a device, but its controls are then left unchanged.
            Control_page.Visibility = Visibility.Hidden;
            Setting_page.Visibility = Visibility.Visible;
            infomation_page.Visibility = Visibility.Hidden;
            about_page.Visibility = Visibility.Hidden;

            //检查连接状态
            if (!device_connet_flag)
                return;

            //提取阅读器设置信息
            string sendbuf = "Reader setting";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READER_SETTING_INFO, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            // A length of 0x0B means eleven setting bytes at 3 to 13, in the order
            // setting_btn_Click sends them. Setting the language combo box index here raises its
            // SelectionChanged handler whenever the index changes, which also switches the UI
            // language and saves it to the ini. A reading-mode byte of 1 checks the close radio
            // button, and a Bluetooth mode byte of 0 checks HID.
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READER_SETTING_INFO && readbuf[2] == 0x0B)                           //检查接收正确性
            {


                ///界面初始化
                selecled_langaug_combox.SelectedIndex = readbuf[3];//语言
                selecled_mark_combox.SelectedIndex = readbuf[4];    //header
                selecled_delaystudown_combox.SelectedIndex = readbuf[5];//延时间隔
                if (readbuf[6] == 1) save_open_ridbtn.IsChecked = true; else save_close_ridbtn.IsChecked = true;     //保存数据
                if (readbuf[7] == 1) reread_open_ridbtn.IsChecked = true; else reread_close_ridbtn.IsChecked = true;    //电池显示
                if (readbuf[8] == 1) commpard_open_ridbtn.IsChecked = true; else commpard_close_ridbtn.IsChecked = true;//比对功能
                if (readbuf[9] == 1) reading_close_ridbtn.IsChecked = true; else reading_open_ridbtn.IsChecked = true;  //读卡模式
                if (readbuf[10] == 1) sound_open_ridbtn.IsChecked = true; else sound_close_ridbtn.IsChecked = true;           //读卡提醒模式
                if (readbuf[11] == 1) shake_open_ridbtn.IsChecked = true; else shake_close_ridbtn.IsChecked = true;           //蓝牙震动开关
                if (readbuf[12] == 1) bluetooth_open_ridbtn.IsChecked = true; else bluetooth_close_ridbtn.IsChecked = true;   //蓝牙开关
                if (readbuf[13] == 0) bluetoothmode_hid_open_ridbtn.IsChecked = true; else bluetoothmode_spp_open_ridbtn.IsChecked = true;//蓝牙模式 （0：hid,1 SPP）
            }
        }

        /// <summary>
        /// 点击信息按钮切换界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Infomation_clik(object sender, RoutedEventArgs e)
        {
            Control_page.Visibility = Visibility.Hidden;
            Setting_page.Visibility = Visibility.Hidden;
            infomation_page.Visibility = Visibility.Visible;
            about_page.Visibility = Visibility.Hidden;

        }
        
        /// <summary>
        /// 点击关于按钮切换界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void About_click(object sender, RoutedEventArgs e) {
            Control_page.Visibility = Visibility.Hidden;
            Setting_page.Visibility = Visibility.Hidden;
            infomation_page.Visibility = Visibility.Hidden;
            about_page.Visibility = Visibility.Visible;

        }


        /// <summary>
        /// 屏蔽输入内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of characters other than digits, dot and minus. A match
            // marks the event handled, which drops the typed text, so "7" or "-" is accepted and
            // "a" is rejected.
            try
            {
                //只能输入数字
                Regex re = new Regex(@"[^0-9.-]+");
                e.Handled = re.IsMatch(e.Text);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region manage date page function

        /// <summary>
        /// 动物查询按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void inquire_btn_Click(object sender, RoutedEventArgs e)
        {
            // The count comes from the device's two-byte reply, so it is between 0 and 65535.
            if (!device_connet_flag)
                return;

            card_maxnumber = AnimalInquirynum();
            number_txtbox.Text = card_maxnumber.ToString();
        }

        /// <summary>
        /// 动物读取按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void readingall_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;



            // The full range is 0 up to the count, exclusive. The fields are set before the thread
            // starts because reading_threader reads them as its bounds.
            card_maxnumber = AnimalInquirynum();
            number_txtbox.Text = card_maxnumber.ToString();
            //设置数据读取开始编号及结束编号
            card_startreadnumber = 0;
            card_endreadnumber = card_maxnumber;

            // The bar maximum is the count, while the last index the loop reports is count minus
            // one.
            rading_status_bar.Maximum = card_maxnumber;

            // The background flag stops the thread from keeping the process alive after the window
            // closes, and the thread is created as STA.
            Thread theThread = new Thread(reading_threader);
            theThread.SetApartmentState(ApartmentState.STA);
            theThread.IsBackground = true;
            theThread.Start();

        }

        /// <summary>
        /// 动物数据阅读线程
        /// </summary>
        void reading_threader()
        {

            byte[] sendbuff = new byte[2];

            // Each index goes out as two big-endian bytes. Counts are 16-bit, so every index fits:
            // index 300 is sent as 01 2C. A reply that fails the checks is skipped, and no row
            // appears for that index.
            for (int i = card_startreadnumber; i < card_endreadnumber; i++)
            {
                sendbuff[0] = (byte)((i >> 8) & 0xff);
                sendbuff[1] = (byte)(i & 0xff);
                USBSendBuff((byte)COMM.READER_ALL_ANIMAL_DATA, sendbuff.Length, sendbuff);
                var readbuf = USBReadBuff();
                // A length of 0x26 is 38 bytes: type, mark and encryption (3), card (16) and time
                // (19). So the card starts at offset 6 and the time at offset 22.
                if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READER_ALL_ANIMAL_DATA && readbuf[2] == 0x26)
                {
                    AnimalID animalidcard = new AnimalID();
                    // Type codes are 1 for FDX-B, 2 for EMID and 3 for HDX. Any other code leaves
                    // Type unset, and downloadcompared_threader maps the same strings back to the
                    // same codes.
                    if (readbuf[3] == 1) animalidcard.Type = "FDX-B";
                    else if (readbuf[3] == 3) animalidcard.Type = "HDX";
                    else if (readbuf[3] == 2) animalidcard.Type = "EMID";
                    // Mark codes 0 to 9 become "No Mark" and "Mark 1" to "Mark 9". Any other code
                    // leaves Mark unset.
                    if (readbuf[4] == 0) animalidcard.Mark = "No Mark";
                    else if (readbuf[4] == 1) animalidcard.Mark = "Mark 1";
                    else if (readbuf[4] == 2) animalidcard.Mark = "Mark 2";
                    else if (readbuf[4] == 3) animalidcard.Mark = "Mark 3";
                    else if (readbuf[4] == 4) animalidcard.Mark = "Mark 4";
                    else if (readbuf[4] == 5) animalidcard.Mark = "Mark 5";
                    else if (readbuf[4] == 6) animalidcard.Mark = "Mark 6";
                    else if (readbuf[4] == 7) animalidcard.Mark = "Mark 7";
                    else if (readbuf[4] == 8) animalidcard.Mark = "Mark 8";
                    else if (readbuf[4] == 9) animalidcard.Mark = "Mark 9";
                    animalidcard.Encryption = readbuf[5].ToString();
                    byte[] iccid_data = new byte[16];  //ICCID
                    Array.Copy(readbuf, 6, iccid_data, 0, 16);
                    // The 16 card bytes and 19 time bytes are decoded as whole fixed-size fields
                    // with the system default encoding, so any zero padding stays inside the
                    // strings.
                    animalidcard.Card = System.Text.Encoding.Default.GetString(iccid_data);
                    iccid_data = null;
                    byte[] ctime = new byte[19];
                    Array.Copy(readbuf, 22, ctime, 0, 19);         //时间
                    animalidcard.Time = System.Text.Encoding.Default.GetString(ctime);
                    // Num records the device index the row was read from, not the row's position
                    // in the grid.
                    animalidcard.Num = i.ToString();

                    // Grid and progress bar updates must run on the UI thread, so they are queued
                    // through the Dispatcher from this worker thread, with this record's index.
                    int index = i;
                    // The lambda uses index rather than i because a for loop has a single variable
                    // shared by all iterations, and the queued call runs later, after i has moved
                    // on. BeginInvoke does not wait, so reading goes on while the grid catches up.
                    // Rows are added after whatever the grid already holds.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                         new System.Action(() =>
                         {
                             rading_status_bar.Value = index;
                             lv_display_DataGrid.Items.Add(animalidcard);
                         }));
                }
            }

            // 读取结束
        }

        /// <summary>
        /// 间隔读取动物卡信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void interval_reading_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;

            // Fetches the count first, then parses the start and end boxes. The & operator runs
            // both TryParse calls, so start and end are both assigned for the clamping below. For
            // example, with a count of 50, a start of 10 and an end of 80, num is 70, end is
            // clamped to 50, and indices 10 to 49 are read while the bar's maximum is 70.
            card_maxnumber = AnimalInquirynum();
            number_txtbox.Text = card_maxnumber.ToString();
            //重新计算要读取的动物卡数量
            int start, end;
            // Empty or non-numeric text gives a count of 0, which takes the error box below.
            int num = int.TryParse(start_number_txtbox.Text, out start) & int.TryParse(end_number_txtbox.Text, out end) ? end - start : 0;
            //读取数量是否大于0
            if (num >= 1)
            {

                //设置数据读取开始编号及结束编号
                if (end > card_maxnumber)
                    card_endreadnumber = card_maxnumber;
                else
                    card_endreadnumber = end;
                // A start beyond the count is clamped to the count. The read range is then empty
                // and the thread exits without sending anything.
                if (start > card_maxnumber)
                    card_startreadnumber = card_maxnumber;
                else
                    card_startreadnumber = start;

                // The bar uses the difference typed by the user, not the clamped range.
                rading_status_bar.Maximum = num;

                Thread theThread = new Thread(reading_threader);
                theThread.SetApartmentState(ApartmentState.STA);
                theThread.IsBackground = true;
                theThread.Start();

            }
            else
            {
                // Shown for any range whose end is not greater than its start, and for unparsable
                // input.
                MessageBox.Show(this.TryFindResource("Message_warning").ToString(),
              this.TryFindResource("Message_inouterror").ToString(),
              MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// 删除所有数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void delete_data_all_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;

            // The command is sent only after the user confirms with Yes.
            MessageBoxResult ret = MessageBox.Show(this.TryFindResource("Message_Tips").ToString(),
           this.TryFindResource("Message_yesno").ToString(),
           MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (ret == MessageBoxResult.Yes)
            {
                string sendbuf = "Delete";
                Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);                                          //GBK编码中汉字占2个字节，数字和字母占1个字节，而UTF-8编码中一个汉字占3个字节
                USBSendBuff((byte)COMM.DELETE_DATA, sendbuf.Length, sendbufXX);
                byte[] readbuf = USBReadBuff();
                // On acknowledgement only the displayed count is reset. Rows already in the grid
                // stay.
                if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.DELETE_DATA && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
                {
                    number_txtbox.Text = "0";
                    MessageBox.Show(this.TryFindResource("Message_DeleteDataOK").ToString());
                }

            }

        }

        #endregion

        #region compared manager page function

        /// <summary>
        /// 比对查询按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void inquire_compared_btn_Click(object sender, RoutedEventArgs e)
        {
            // Only queries and shows the comparison record count. The grid is left unchanged.
            if (!device_connet_flag)
                return;

            number_compared_txtbox.Text = AnimalInquiyComparednum().ToString();
        }

        /// <summary>
        /// 读取比对信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reader_compared_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;

            // The count is stored in the field that readingcompared_threader uses as its loop
            // bound, so it must be set before the thread starts.
            card_endeadcomparednumber = AnimalInquiyComparednum();
            rading_status_bar.Maximum = card_endeadcomparednumber;
            number_compared_txtbox.Text = card_endeadcomparednumber.ToString();


            Thread theThread = new Thread(readingcompared_threader);
            theThread.SetApartmentState(ApartmentState.STA);
            theThread.IsBackground = true;
            theThread.Start();


        }

        /// <summary>
        /// 比对信息数据阅读线程
        /// </summary>
        void readingcompared_threader()
        {

            byte[] sendbuff = new byte[2];

            // Always starts at index 0 and uses the same 38-byte record layout and decoding as
            // reading_threader. Comparison rows go into the same grid as tag records.
            for (int i = 0; i < card_endeadcomparednumber; i++)
            {
                sendbuff[0] = (byte)((i >> 8) & 0xff);
                sendbuff[1] = (byte)(i & 0xff);
                USBSendBuff((byte)COMM.READER_COMPARED, sendbuff.Length, sendbuff);
                var readbuf = USBReadBuff();
                if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READER_COMPARED && readbuf[2] == 0x26)
                {
                    AnimalID animalidcard = new AnimalID();
                    if (readbuf[3] == 1) animalidcard.Type = "FDX-B";
                    else if (readbuf[3] == 3) animalidcard.Type = "HDX";
                    else if (readbuf[3] == 2) animalidcard.Type = "EMID";
                    if (readbuf[4] == 0) animalidcard.Mark = "No Mark";
                    else if (readbuf[4] == 1) animalidcard.Mark = "Mark 1";
                    else if (readbuf[4] == 2) animalidcard.Mark = "Mark 2";
                    else if (readbuf[4] == 3) animalidcard.Mark = "Mark 3";
                    else if (readbuf[4] == 4) animalidcard.Mark = "Mark 4";
                    else if (readbuf[4] == 5) animalidcard.Mark = "Mark 5";
                    else if (readbuf[4] == 6) animalidcard.Mark = "Mark 6";
                    else if (readbuf[4] == 7) animalidcard.Mark = "Mark 7";
                    else if (readbuf[4] == 8) animalidcard.Mark = "Mark 8";
                    else if (readbuf[4] == 9) animalidcard.Mark = "Mark 9";
                    animalidcard.Encryption = readbuf[5].ToString();
                    byte[] iccid_data = new byte[16];  //ICCID
                    Array.Copy(readbuf, 6, iccid_data, 0, 16);
                    animalidcard.Card = System.Text.Encoding.Default.GetString(iccid_data);
                    iccid_data = null;
                    byte[] ctime = new byte[19];
                    Array.Copy(readbuf, 22, ctime, 0, 19);         //时间
                    animalidcard.Time = System.Text.Encoding.Default.GetString(ctime);
                    animalidcard.Num = i.ToString();

                    int index = i;
                    // A copy of i is captured because the dispatched call runs after the loop has
                    // moved on.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                         new System.Action(() =>
                         {
                             rading_status_bar.Value = index;
                             lv_display_DataGrid.Items.Add(animalidcard);
                         }));
                }
            }



        }

        /// <summary>
        /// 下载比对信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void down_compared_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;

            // The rows are taken once here, on the UI thread. Rows added or cleared while the
            // thread runs are not seen by the loop.
            DownloadComplaredLen = lv_display_DataGrid.Items.Count;
            DownloadComplaredList = lv_display_DataGrid.Items.Cast<AnimalID>().ToArray();
            // The warning does not return. The thread still starts, and with a length of 0 its
            // loop sends nothing.
            if (DownloadComplaredLen == 0)
            {
                MessageBox.Show(this.TryFindResource("Message_addlist").ToString());
            }
            // Set before the thread starts. The last index the loop reports is the length minus
            // one.
            rading_status_bar.Maximum = DownloadComplaredLen;


            Thread theThread = new Thread(downloadcompared_threader);
            theThread.SetApartmentState(ApartmentState.STA);
            theThread.IsBackground = true;
            theThread.Start();


        }

        /// <summary>
        /// 下载比对信息
        /// </summary>
        void downloadcompared_threader()
        {

            // Payload of 40 bytes: index (2, big-endian), type code, mark code, encryption, card
            // at 5 to 20, and time from 21 on. The inverse of the decoding in the reading threads.
            byte[] sendbuff = new byte[40];
            for (int i = 0; i < DownloadComplaredLen; i++)
            {
                // Items are taken by position, so the grid order decides the record index sent.
                // The buffer is cleared, so a field left empty sends zeros.
                AnimalID animalidcard = DownloadComplaredList[i];
                Array.Clear(sendbuff, 0, sendbuff.Length);
                sendbuff[0] = (byte)((i >> 8) & 0xff);
                sendbuff[1] = (byte)(i & 0xff);
                // An unmatched type or mark string leaves the cleared byte at 0. For marks, 0 is
                // also the "No Mark" code.
                if (animalidcard.Type == "FDX-B") sendbuff[2] = 1;
                else if (animalidcard.Type == "HDX") sendbuff[2] = 3;
                else if (animalidcard.Type == "EMID") sendbuff[2] = 2;
                if (animalidcard.Mark == "No Mark") sendbuff[3] = 0;
                else if (animalidcard.Mark == "Mark 1") sendbuff[3] = 1;
                else if (animalidcard.Mark == "Mark 2") sendbuff[3] = 2;
                else if (animalidcard.Mark == "Mark 3") sendbuff[3] = 3;
                else if (animalidcard.Mark == "Mark 4") sendbuff[3] = 4;
                else if (animalidcard.Mark == "Mark 5") sendbuff[3] = 5;
                else if (animalidcard.Mark == "Mark 6") sendbuff[3] = 6;
                else if (animalidcard.Mark == "Mark 7") sendbuff[3] = 7;
                else if (animalidcard.Mark == "Mark 8") sendbuff[3] = 8;
                else if (animalidcard.Mark == "Mark 9") sendbuff[3] = 9;
                // Rows loaded from an .xls file have no Encryption value, and Convert.ToInt32
                // turns null into 0. The cast keeps only the low byte.
                sendbuff[4] = (byte)Convert.ToInt32(animalidcard.Encryption);
                // ASCII encoding turns characters outside its range into '?'. Time is copied after
                // Card, so it overwrites any card bytes past the first 16.
                byte[] iccid_data = System.Text.Encoding.ASCII.GetBytes(animalidcard.Card ?? "");//获取字符串的ASCII码中间可以用拼音        
                Array.Copy(iccid_data, 0, sendbuff, 5, iccid_data.Length);
                iccid_data = System.Text.Encoding.ASCII.GetBytes(animalidcard.Time ?? "");//获取字符串的ASCII码中间可以用拼音        
                Array.Copy(iccid_data, 0, sendbuff, 21, iccid_data.Length);

                //写入下载比对信息
                USBSendBuff((byte)COMM.DOWNLOAD_COMPARED, sendbuff.Length, sendbuff);
                var readbuf = USBReadBuff();
                // Only an acknowledged record advances the bar. A failed reply is passed over, and
                // the loop goes on with the next record.
                if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.DOWNLOAD_COMPARED && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B) //检查接收正确性
                {
                    int index = i;
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                        new System.Action(() =>
                        {

                            rading_status_bar.Value = index;
                        }));
                }
            }  //for结束


        }

        /// <summary>
        /// 删除比对信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void delete_commpared_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;

            // Same confirm-then-send pattern as deleting tag data, but with the comparison delete
            // command and its own count box.
            MessageBoxResult ret = MessageBox.Show(this.TryFindResource("Message_warning").ToString(),
               this.TryFindResource("Message_yesno").ToString(),
               MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (ret == MessageBoxResult.Yes)
            {
                string sendbuf = "Delete compared";
                Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);                                          //GBK编码中汉字占2个字节，数字和字母占1个字节，而UTF-8编码中一个汉字占3个字节
                USBSendBuff((byte)COMM.DELETE_COMPARED, sendbuf.Length, sendbufXX);
                byte[] readbuf = USBReadBuff();
                // Only the comparison count box is reset. The grid keeps its rows.
                if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.DELETE_COMPARED && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
                {
                    number_compared_txtbox.Text = "0";
                    MessageBox.Show(this.TryFindResource("Message_DeleteDataOK").ToString());
                }

            }
        }

        #endregion

        #region list function

        /// <summary>
        /// MENU菜单查看button功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // Like the device handlers, it does nothing while disconnected.
            if (!device_connet_flag)
                return;

            try
            {
                // With no row selected, SelectedIndex is -1 and the indexer throws. The empty
                // catch then shows nothing.
                int index = lv_display_DataGrid.SelectedIndex;
                AnimalID animalcard = (AnimalID)lv_display_DataGrid.Items[index];
              
                //显示卡信息
                string titl_index = this.TryFindResource("titl_index") as string;
                string titl_type = this.TryFindResource("titl_type") as string;
                string titl_mark = this.TryFindResource("titl_mark") as string;
                string titl_time = this.TryFindResource("titl_time") as string;
                string titl_card = this.TryFindResource("titl_card") as string;
               


                // The labels come from the active language dictionary, so the text follows the
                // current UI language.
                string str_Out = titl_index + ":" + animalcard.Num + "\r\n" +
                titl_type + ":" + animalcard.Type + "\r\n" +
                titl_mark + ":" + animalcard.Mark + "\r\n" +
                titl_time + ":" + animalcard.Time + "\r\n" +
                titl_card + ":" + animalcard.Card;
                MessageBox.Show(str_Out);//显示卡信息

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// MENU工具查看功能，解除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            // Clears only the grid. Nothing is sent to the device.
            lv_display_DataGrid.Items.Clear();

        }

        /// <summary>
        /// MENU工具查看功能，保存为execl
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            // Row 0 holds the column headers, and each grid item fills one row below it. Any
            // failure, including a failed file write, is shown as the exception's message.
            try
            {
                if (lv_display_DataGrid.Columns.Count > 0)
                {
                    //创建HSSFWorkbook对象
                    HSSFWorkbook xlsbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
                    //填充表属性
                    DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
                    dsi.Company = "no info";
                    xlsbook.DocumentSummaryInformation = dsi;
                    //填充摘要属性
                    SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
                    si.Subject = "info";
                    xlsbook.SummaryInformation = si;
                    //创建一个Sheet表
                    NPOI.SS.UserModel.ISheet sheet = xlsbook.CreateSheet("info");
                    //创建表格第一行
                    NPOI.SS.UserModel.IRow rowHeader = sheet.CreateRow(0);
                    // AutoSizeColumn runs before the cells of that column exist, so it sizes
                    // against an empty sheet.
                    for (int i = 0; i < lv_display_DataGrid.Columns.Count; i++)
                    {
                        sheet.AutoSizeColumn(i);
                        rowHeader.CreateCell(i).SetCellValue(lv_display_DataGrid.Columns[i].Header.ToString());
                    }
                    // One text-format style ("@") is shared by all data cells, so values such as
                    // long card numbers are stored as text rather than numbers.
                    ICellStyle datastyle = xlsbook.CreateCellStyle();
                    for (int i = 0; i < lv_display_DataGrid.Items.Count; i++)
                    {
                        NPOI.SS.UserModel.IRow row = sheet.CreateRow(i + 1);
                        AnimalID animalid = (AnimalID)lv_display_DataGrid.Items[i];
                        for (int j = 0; j < lv_display_DataGrid.Columns.Count; j++)
                        {
                            NPOI.SS.UserModel.ICell cellData = row.CreateCell(j);
                            datastyle.DataFormat = NPOI.HSSF.UserModel.HSSFDataFormat.GetBuiltinFormat("@");////设置列为文本格式，设置成功
                            cellData.CellStyle = datastyle;////设置cell样式为定义好的文本日期格式
                            // Columns map by position: 0 Num, 1 Type, 2 Mark, 3 Time, 4 Card. Any
                            // further column gets an empty string. OpenFile_btn_Click reads the
                            // same positions back.
                            switch (j)
                            {
                                case 0:
                                    cellData.SetCellValue(animalid.Num);
                                    break;
                                case 1:
                                    cellData.SetCellValue(animalid.Type);
                                    break;
                                case 2:
                                    cellData.SetCellValue(animalid.Mark);
                                    break;
                                case 3:
                                    cellData.SetCellValue(animalid.Time);
                                    break;
                                case 4:
                                    cellData.SetCellValue(animalid.Card);
                                    break;
                                default:
                                    cellData.SetCellValue("");
                                    break;
                            }
                        }
                    }


                    //保存为Excel文件  
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.DefaultExt = ".xls";
                    dlg.Filter = "Office 2000-2003 File|*.xls";
                    dlg.RestoreDirectory = true;
                    FileStream file;
                    if (dlg.ShowDialog() == true)
                    {
                        if (dlg.FileName != "")
                        {
                            // FileMode.Create replaces an existing file of that name.
                            file = new FileStream(dlg.FileName, FileMode.Create);
                            using (file)
                                xlsbook.Write(file);
                            MessageBox.Show(this.TryFindResource("Message_savepath") as String + dlg.FileName, this.TryFindResource("Message_Tips") as String, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                            // Opens the saved workbook with whatever program the system associates
                            // with .xls. The Yes/No answer to the message before it is not used.
                            System.Diagnostics.Process.Start(dlg.FileName);
                        }
                    }
                    else
                    {
                        MessageBox.Show(this.TryFindResource("Message_nisavefile") as String, this.TryFindResource("Message_warning") as String, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    }
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message);
            }

        }

        /// <summary>
        ///  打开文件按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenFile_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid is cleared before the dialog opens, so cancelling still leaves it
                // empty.
                lv_display_DataGrid.Items.Clear();
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.DefaultExt = ".xls";
                dlg.Filter = "Office 2000-2003 File|*.xls"; ;
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog() == true)
                {
                    if (dlg.FileName != "")
                    {
                        FileStream file = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read);
                        HSSFWorkbook hssfworkbook = new HSSFWorkbook(file);
                        HSSFSheet sheet = (HSSFSheet)hssfworkbook.GetSheetAt(0);
                        System.Collections.IEnumerator rows = sheet.GetRowEnumerator();
                        //显示进度条最大值
                        rading_status_bar.Maximum = sheet.LastRowNum;
                        int index = 0;
                        // Skips the first row, which holds the headers written by the export.
                        rows.MoveNext();
                        while (rows.MoveNext())
                        {
                            AnimalID animalcard = new AnimalID();
                            HSSFRow row = (HSSFRow)rows.Current;
                            // LastCellNum is one past the last cell index. Missing cells are
                            // skipped, and only string cells are taken, so numeric cells leave
                            // their fields unset.
                            for (int i = 0; i < row.LastCellNum; i++)//索引列数
                            {
                                var cell = row.GetCell(i);
                                if (cell != null)
                                {
                                    String cellData = null;
                                    switch (cell.CellType)
                                    {
                                        case CellType.String:
                                            cellData = cell.StringCellValue;
                                            break;
                                        default:
                                            break;
                                    }
                                    if (cellData != null)
                                    {
                                        switch (i)
                                        {
                                            case 0:
                                                animalcard.Num = cellData;
                                                break;
                                            case 1:
                                                animalcard.Type = cellData;
                                                break;
                                            case 2:
                                                animalcard.Mark = cellData;
                                                break;
                                            case 3:
                                                animalcard.Time = cellData;
                                                break;
                                            case 4:
                                                animalcard.Card = cellData;
                                                break;
                                        }
                                    }
                                }
                            }

                            // A missing Num converts to 0 and the row is kept. A negative Num
                            // drops the row, and non-numeric text throws, so the catch shows the
                            // message and loading stops.
                            if (Convert.ToInt32(animalcard.Num) >= 0)
                            {
                                lv_display_DataGrid.Items.Add(animalcard);
                                animalcard = null;
                                index++;
                                rading_status_bar.Value = index;
                            }




                        }


                        file.Close();

                    }
                    else
                    {
                        MessageBox.Show(this.TryFindResource("Message_nosfile") as String, this.TryFindResource("Message_warning") as String, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                        return;
                    }
                }
                else
                {
                    MessageBox.Show(this.TryFindResource("Message_openerre") as String, this.TryFindResource("Message_warning") as String, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message);
            }
        }

        #endregion

        #region setting page function

        /// <summary>
        /// 设置按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void setting_btn_Click(object sender, RoutedEventArgs e)
        {
            // The eleven payload bytes follow the order of reply bytes 3 to 13 in
            // readersetting_btn_Click, so values read back can be written unchanged.
            if (!device_connet_flag)
                return;

            ////语言设置
            int language = selecled_langaug_combox.SelectedIndex;
            ////卡头状态
            int mark_index = selecled_mark_combox.SelectedIndex;
            ////延时关机设置
            int studown_index = selecled_delaystudown_combox.SelectedIndex;



            ////卡数据保存
            int save_data = save_open_ridbtn.IsChecked == true ? 1 : 0;
            ////电池电量
            int ele_number = reread_open_ridbtn.IsChecked == true ? 1 : 0;
            ////比对功能
            int commpard = commpard_open_ridbtn.IsChecked == true ? 1 : 0;
            ////读卡模式
            int reading_mode = reading_open_ridbtn.IsChecked == true ? 0 : 1;
            ///读卡声音
            int sound = sound_open_ridbtn.IsChecked == true ? 1 : 0;
            //读卡震动
            int shake = shake_open_ridbtn.IsChecked == true ? 1 : 0;
            ///蓝牙开关
            int bluetooth = bluetooth_open_ridbtn.IsChecked == true ? 1 : 0;
            ///蓝牙模式
            int bluetooth_mode = bluetoothmode_hid_open_ridbtn.IsChecked == true ? 0 : 1;

            // A combo box with no selection has index -1, which the byte cast turns into 0xFF.
            Byte[] buff = new byte[11];
            buff[0] = (byte)selecled_langaug_combox.SelectedIndex;
            buff[1] = (byte)selecled_mark_combox.SelectedIndex;
            buff[2] = (byte)selecled_delaystudown_combox.SelectedIndex;
            buff[3] = (byte)save_data;
            buff[4] = (byte)ele_number;
            buff[5] = (byte)commpard;
            // Inverted like the read side: the open radio button sends 0 and the close one sends
            // 1.
            buff[6] = (byte)reading_mode;
            buff[7] = (byte)sound;
            buff[8] = (byte)(shake);
            buff[9] = (byte)(bluetooth);
            buff[10] = (byte)bluetooth_mode;

            // Success is shown only when the reply carries the 0x4F 0x4B acknowledgement. A bad
            // reply gives no message.
            USBSendBuff((byte)COMM.SET_SETTING_INFO, buff.Length, buff);
            var readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.SET_SETTING_INFO && readbuf[2] == 0x02
                && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {
                MessageBox.Show(this.TryFindResource("Message_SetOK").ToString());
            }


        }

        /// <summary>
        /// 读取设置参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void readersetting_btn_Click(object sender, RoutedEventArgs e)
        {
            //初始化设置页面
            if (!device_connet_flag)
                return;
            // The same exchange and UI mapping as Setting_clik, including the language change that
            // setting the combo box index can trigger.
            string sendbuf = "Reader setting";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READER_SETTING_INFO, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READER_SETTING_INFO && readbuf[2] == 0x0B)                           //检查接收正确性
            {


                ///界面初始化
                selecled_langaug_combox.SelectedIndex = readbuf[3];//语言
                selecled_mark_combox.SelectedIndex = readbuf[4];    //header
                selecled_delaystudown_combox.SelectedIndex = readbuf[5];//延时间隔
                if (readbuf[6] == 1) save_open_ridbtn.IsChecked = true; else save_close_ridbtn.IsChecked = true;     //保存数据
                if (readbuf[7] == 1) reread_open_ridbtn.IsChecked = true; else reread_close_ridbtn.IsChecked = true;    //电池显示
                if (readbuf[8] == 1) commpard_open_ridbtn.IsChecked = true; else commpard_close_ridbtn.IsChecked = true;//比对功能
                if (readbuf[9] == 1) reading_close_ridbtn.IsChecked = true; else reading_open_ridbtn.IsChecked = true;  //读卡模式
                if (readbuf[10] == 1) sound_open_ridbtn.IsChecked = true; else sound_close_ridbtn.IsChecked = true;           //读卡提醒模式
                if (readbuf[11] == 1) shake_open_ridbtn.IsChecked = true; else shake_close_ridbtn.IsChecked = true;           //蓝牙震动开关
                if (readbuf[12] == 1) bluetooth_open_ridbtn.IsChecked = true; else bluetooth_close_ridbtn.IsChecked = true;   //蓝牙开关
                if (readbuf[13] == 0) bluetoothmode_hid_open_ridbtn.IsChecked = true; else bluetoothmode_spp_open_ridbtn.IsChecked = true;//蓝牙模式 （0：hid,1 SPP）
            }
        }

        /// <summary>
        /// 出厂设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void factorysettings_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            // Sends the factory-reset command. The UI is not refreshed, so the settings shown stay
            // as they were until read again.
            string sendbuf = "Set factory";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.SET_FACTORY, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.SET_FACTORY && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {
                MessageBox.Show(this.TryFindResource("Message_Reset").ToString());
            }
        }


        /// <summary>
        ///  设置设备时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void settimer_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            //获取当前时间
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            double v = ts.TotalSeconds;
            int v2 = (int)v;
            byte[] tempB = new byte[4];
            tempB[0] = Convert.ToByte((v2 >> 24) & 0xFF);
            tempB[1] = Convert.ToByte((v2 >> 16) & 0xFF);
            tempB[2] = Convert.ToByte((v2 >> 8) & 0xFF);
            tempB[3] = Convert.ToByte((v2 & 0xFF));
            USBSendBuff((byte)COMM.SET_TIMER, 4, tempB);
            var readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.SET_TIMER && readbuf[2] == 0x02
                && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {
                MessageBox.Show(this.TryFindResource("Message_SetOK").ToString());
            }

        }

        /// <summary>
        /// 读取蓝牙地址
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bluttooth_mac_reader_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            string sendbuf = "Reader Bluetooth MAC";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READING_BLUETOORHMAC, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            // The MAC reply must have a length of exactly 12, and those 12 bytes are shown as
            // ASCII text.
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READING_BLUETOORHMAC && readbuf[2] == 0x0C)                     //检查接收正确性
            {
                byte[] blueaddress = new byte[12];
                Array.Copy(readbuf, 3, blueaddress, 0, 12);
                bluetooth_mac_txtbox.Text = System.Text.Encoding.ASCII.GetString(blueaddress);
            }
        }

        /// <summary>
        /// 读取蓝牙名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bluetooth_name_reader_btn_Click(object sender, RoutedEventArgs e)
        {

            if (!device_connet_flag)
                return;
            string sendbuf = "Reader Bluetooth Name";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READING_BLUETOOTHNAME, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            // The name length is taken from reply byte 2 without any other check. For example, a
            // length of 6 copies bytes 3 to 8.
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READING_BLUETOOTHNAME)                                         //检查接收正确性
            {
                byte[] blueaddress = new byte[readbuf[2]];
                Array.Copy(readbuf, 3, blueaddress, 0, blueaddress.Length);
                bluetooth_name_txtbox.Text = System.Text.Encoding.ASCII.GetString(blueaddress);

            }
        }


        /// <summary>
        /// 设置蓝牙名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bluetooth_name_seting_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            string sendbuf = bluetooth_name_txtbox.Text;
            // An empty name is not sent. Any other name goes out as ASCII, one byte per character,
            // cut to 61 bytes by USBSendBuff.
            if (sendbuf.Equals("")) return;
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.SETTING_BLUETOOTHNAME, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.SETTING_BLUETOOTHNAME && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {
                MessageBox.Show(this.TryFindResource("Message_SetOK").ToString());
            }
        }

        /// <summary>
        /// 读取SN好
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sn_reader_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            string sendbuf = "Reader sn";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READING_SN, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            // Any length of 19 or more is accepted, but exactly 19 bytes are shown.
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READING_SN && readbuf[2] > 18)                       //检查接收正确性
            {
                byte[] sn = new byte[19];
                Array.Copy(readbuf, 3, sn, 0, 19);
                sn_txtbox.Text = System.Text.Encoding.ASCII.GetString(sn);

            }

        }

        /// <summary>
        ///设置SN号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sn_setting_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            // Unlike the Bluetooth name, an empty text box here is still sent, as a zero-length
            // payload.
            Byte[] buff = System.Text.Encoding.ASCII.GetBytes(sn_txtbox.Text);
            USBSendBuff((byte)COMM.SETTING_SN, buff.Length, buff);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.SETTING_SN && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {
                MessageBox.Show(this.TryFindResource("Message_SetOK").ToString());
            }

        }



        /// <summary>
        /// 读取编码方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void password_reader_btn_Click(object sender, RoutedEventArgs e)
        {
            // Performs two exchanges in a row: the encoding mode, then the 15-byte password.
            if (!device_connet_flag)
                return;

            //1读取编码方式
            string sendbuf = "Reading encryption";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READER_ENCRYPTION, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READER_ENCRYPTION && readbuf[2] == 0x01)                       //检查接收正确性
            {
                // If the mode reply fails, encryption_moder keeps its previous value, and the
                // radio buttons below are set from that. A mode other than 0 to 3 leaves all four
                // unchanged.
                encryption_moder = readbuf[3];
            }
            if (encryption_moder == 0) encryption_mode_off_ridbtn.IsChecked = true;
            if (encryption_moder == 1) encryption_mode_411_ridbtn.IsChecked = true;
            if (encryption_moder == 2) encryption_mode_500_ridbtn.IsChecked = true;
            if (encryption_moder == 3) encryption_mode_600_ridbtn.IsChecked = true;

            //2读取判定密码
            sendbuf = "Reading password";
            sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READER_PASSWORD, sendbuf.Length, sendbufXX);
            readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READER_PASSWORD && readbuf[2] == 0x0F)                       //检查接收正确性
            {
                byte[] pip = new byte[15];
                Array.Copy(readbuf, 3, pip, 0, 15);
                // Each byte becomes its decimal text with no separator. Bytes 1, 2, 3 show as
                // "123", and a byte of 12 adds two characters.
                this.password_txtbox.Text = ByteToString(pip,pip.Length);
            }
        }

        /// <summary>
        /// 设置编码方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void password_setting_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;

            //1发送编码方式
            byte[] sendbufXX = new byte[1];

            // If no radio button is checked, encryption_moder keeps whatever value was last read
            // or set.
            if (encryption_mode_off_ridbtn.IsChecked == true) encryption_moder = 0;
            if (encryption_mode_411_ridbtn.IsChecked == true) encryption_moder = 1;
            if (encryption_mode_500_ridbtn.IsChecked == true) encryption_moder = 2;
            if (encryption_mode_600_ridbtn.IsChecked == true) encryption_moder = 3;

            sendbufXX[0] = (byte)encryption_moder;


            USBSendBuff((byte)COMM.SET_ENCRYPTION, sendbufXX.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.SET_ENCRYPTION && readbuf[2] == 0x02
                   && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {
                // The password is sent whether or not the mode was acknowledged, and each
                // acknowledgement gets its own message.
                MessageBox.Show(this.TryFindResource("Message_SetEncryMode").ToString());
            }

            //2发送密码
            sendbufXX = StringToByte(password_txtbox.Text, (password_txtbox.Text).Length);
            USBSendBuff((byte)COMM.SET_PASSWORD, sendbufXX.Length, sendbufXX);
            readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.SET_PASSWORD && readbuf[2] == 0x02
                   && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {
                MessageBox.Show(this.TryFindResource("Message_SetPawssa").ToString());
            }


        }


        #endregion

        #region Infomermation Page function

        /// <summary>
        /// 读取动物卡各种识别方式状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetAnimalFlag_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;

            //读取状态
            string sendbuf = "Read Card base";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READBASE, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            // Only bytes 0 and 1 are checked, and the reply length is not. Bytes 3 to 5 hold the
            // FDX-B, EMID and HDX flags, where 0 checks the decimal radio button and anything else
            // checks hex.
            if ((readbuf[0] == 0x04) && (readbuf[1] == (byte)COMM.READBASE))                       //检查接收正确性
            {
                if (readbuf[3] == 0) fdxb_dec_radio.IsChecked = true; else fdxb_hex_radio.IsChecked = true;
                if (readbuf[4] == 0) emid_dec_radio.IsChecked = true; else emid_hex_radio.IsChecked = true;
                if (readbuf[5] == 0) hdx_dec_radio.IsChecked = true; else hdx_hex_radio.IsChecked = true;
            }
        }

        /// <summary>
        /// 设置动物卡各种识别方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadAnimalFlag_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            // The same three-flag order that the read handler expects: 0 for decimal, 1 for hex.
            Byte[] buff = new byte[3];
            if (fdxb_dec_radio.IsChecked == true) buff[0] = 0; else buff[0] = 1;
            if (emid_dec_radio.IsChecked == true) buff[1] = 0; else buff[1] = 1;
            if (hdx_dec_radio.IsChecked == true) buff[2] = 0; else buff[2] = 1;
            USBSendBuff((byte)COMM.WRITEBASE, buff.Length, buff);
            var readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.WRITEBASE && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {
                MessageBox.Show(this.TryFindResource("Message_SetOK").ToString());
            }
        }



        /// <summary>
        /// 写入牌子信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WriteBrand_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            // The text goes out as ASCII, cut to 61 bytes. An acknowledgement gives no message.
            Byte[] buff = System.Text.Encoding.ASCII.GetBytes(Brand_txtbox.Text);
            USBSendBuff((byte)COMM.WRITE_BRAND, buff.Length, buff);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.WRITE_BRAND && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {

            }
        }

        /// <summary>
        /// 读取牌子信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReaderBrand_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            string sendbuf = "Read Brand";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READ_BRAND, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if ((readbuf[0] == 0x04) && (readbuf[1] == (byte)COMM.READ_BRAND))                       //检查接收正确性
            {
                // The length byte sets how many bytes are shown. The model, about and date readers
                // below use the same layout.
                byte[] buff = new byte[readbuf[2]];
                Array.Copy(readbuf, 3, buff, 0, buff.Length);

                Brand_txtbox.Text = System.Text.Encoding.ASCII.GetString(buff);
            }
        }

        /// <summary>
        /// 写入型号信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WriteModel_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;

            // Written the same way as the brand: ASCII, at most 61 bytes, with no message on
            // success.
            Byte[] buff = System.Text.Encoding.ASCII.GetBytes(Model_txtbox.Text);
            USBSendBuff((byte)COMM.WRITE_MODEL, buff.Length, buff);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.WRITE_MODEL && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {

            }
        }

        /// <summary>
        /// 读取型号信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReaderModel_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            string sendbuf = "Read Model";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READ_MODEL, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if ((readbuf[0] == 0x04) && (readbuf[1] == (byte)COMM.READ_MODEL))  //检查接收正确性
            {
                byte[] buff = new byte[readbuf[2]];
                Array.Copy(readbuf, 3, buff, 0, buff.Length);

                Model_txtbox.Text = System.Text.Encoding.ASCII.GetString(buff);
            }
        }

        /// <summary>
        /// 写入关于信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WriteAbout_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;

            // The same write pattern, with the about text box as the source.
            Byte[] buff = System.Text.Encoding.ASCII.GetBytes(About_txtbox.Text);
            USBSendBuff((byte)COMM.WRITE_ABOUT, buff.Length, buff);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.WRITE_ABOUT && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {

            }
        }

        /// <summary>
        /// 读取关于信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReaderAbout_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            string sendbuf = "Read About";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READ_ABOUT, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if ((readbuf[0] == 0x04) && (readbuf[1] == (byte)COMM.READ_ABOUT))                       //检查接收正确性
            {
                byte[] buff = new byte[readbuf[2]];
                Array.Copy(readbuf, 3, buff, 0, buff.Length);

                About_txtbox.Text = System.Text.Encoding.ASCII.GetString(buff);
            }
        }

        /// <summary>
        /// 写入日期信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WriteDataTimer_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            // The date text is sent as typed. It is not parsed or checked here.
            Byte[] buff = System.Text.Encoding.ASCII.GetBytes(DataTimer_txtbox.Text);
            USBSendBuff((byte)COMM.WRITE_DATATIME, buff.Length, buff);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.WRITE_DATATIME && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {

            }
        }

        /// <summary>
        /// 读取日期信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReaderDataTimer_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            string sendbuf = "Read Data Time";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.READ_DATATIME, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if ((readbuf[0] == 0x04) && (readbuf[1] == (byte)COMM.READ_DATATIME))                       //检查接收正确性
            {
                byte[] buff = new byte[readbuf[2]];
                Array.Copy(readbuf, 3, buff, 0, buff.Length);
                DataTimer_txtbox.Text = System.Text.Encoding.ASCII.GetString(buff);
            }
        }

        /// <summary>
        /// 下载动物资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void download_animal_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            // File type codes used with the device: 0 image, 1 source, 2 animal data, 3 comparison
            // data. The read handlers pass the same codes to reading_file.
            string filepath = openfile();
            if (filepath == null)
                return;
            animal_path_txtbox.Text = filepath;
            // fs and file_type hand the file to the worker thread, which keeps its own copies, so
            // a second upload started before the first finishes does not replace them.
            fs = new FileStream(animal_path_txtbox.Text, System.IO.FileMode.Open);
            file_type = 0x02;
            Thread theThread = new Thread(down_source_file_threader);
            theThread.SetApartmentState(ApartmentState.STA);
            theThread.IsBackground = true;
            theThread.Start();


        }

        /// <summary>
        /// 读取动物资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reading_animal_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            // Passes this row's path box and type code. reading_file asks where to save, then
            // starts the read thread.
            reading_file(animal_path_txtbox, 0x02);
        }

        /// <summary>
        /// 下载比对资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void download_commpared_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            string filepath = openfile();
            if (filepath == null)
                return;
            commpared_path_txtbox.Text = filepath;
            // Same sequence as the animal upload, with type code 3.
            fs = new FileStream(commpared_path_txtbox.Text, System.IO.FileMode.Open);
            file_type = 0x03;
            Thread theThread = new Thread(down_source_file_threader);
            theThread.SetApartmentState(ApartmentState.STA);
            theThread.IsBackground = true;
            theThread.Start();



        }

        /// <summary>
        /// 读取比对资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reading_commpared_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            reading_file(commpared_path_txtbox, 0x03);
        }

        /// <summary>
        /// 下载图片资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void download_image_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            string filepath = openfile();
            if (filepath == null)
                return;
            image_path_txtbox.Text = filepath;
            // Same sequence, with type code 0.
            fs = new FileStream(image_path_txtbox.Text, System.IO.FileMode.Open);
            file_type = 0x00;
            Thread theThread = new Thread(down_source_file_threader);
            theThread.SetApartmentState(ApartmentState.STA);
            theThread.IsBackground = true;
            theThread.Start();
        }

        /// <summary>
        /// 读取图片资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reading_image_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            reading_file(image_path_txtbox, 0x00);
        }

        /// <summary>
        /// 下载源文件按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void download_source_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            string filepath = openfile();
            if (filepath == null)
                return;
            source_path_txtbox.Text = filepath;
            // Same sequence, with type code 1.
            fs = new FileStream(source_path_txtbox.Text, System.IO.FileMode.Open);
            file_type = 0x01;
            Thread theThread = new Thread(down_source_file_threader);
            theThread.SetApartmentState(ApartmentState.STA);
            theThread.IsBackground = true;
            theThread.Start();


        }

        /// <summary>
        /// 读取源文件按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reading_source_btn_Click(object sender, RoutedEventArgs e)
        {
            if (!device_connet_flag)
                return;
            reading_file(source_path_txtbox, 0x01);
        }

        /// <summary>
        /// 读取资料：选择保存路径，显示在该行文本框，启动读取线程
        /// </summary>
        /// <param name="path_txtbox">该行路径文本框</param>
        /// <param name="type">文件类型</param>
        void reading_file(TextBox path_txtbox, byte type)
        {
            // Uses the save dialog, and FileMode.Create truncates an existing file before the
            // device data is written into it.
            string filepath = openfile(save: true);
            if (filepath == null)
                return;
            path_txtbox.Text = filepath;
            // file_type and fs are set before the thread starts because
            // reading_source_file_threader copies them at its start.
            file_type = type;
            fs = new FileStream(filepath, System.IO.FileMode.Create);
            Thread theThread = new Thread(reading_source_file_threader);
            theThread.SetApartmentState(ApartmentState.STA);
            theThread.IsBackground = true;
            theThread.Start();
        }

        /// <summary>
        /// 读取资料线程
        /// </summary>
        void reading_source_file_threader()
        {
            // Local copies keep this transfer's stream and type even if another handler replaces
            // the fields while it runs.
            FileStream fs = this.fs;
            byte file_type = this.file_type;
            // The start reply carries the file length, big-endian in four bytes; the file then
            // comes back in packets of 58 bytes, the last one shorter.
            byte[] Com_Datax = new byte[3];
            Com_Datax[0] = file_type;
            // Only the type byte is sent with the start command. The two index bytes are filled
            // later, for each packet.
            USBSendBuff((byte)COMM.READING_FILE_START, 1, Com_Datax);
            byte[] readbuf = USBReadBuff();
            int file_len = 0;
            // If the start reply fails its checks, file_len stays 0, no packets are requested, and
            // an empty file is saved.
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READING_FILE_START && readbuf[2] == 0x04)
                file_len = (readbuf[3] << 24) | (readbuf[4] << 16) | (readbuf[5] << 8) | readbuf[6];
            // Rounds up to whole packets: a 130-byte file needs (130 + 57) / 58 = 3 packets.
            int file_index = (file_len + 57) / 58;
            this.Dispatcher.Invoke(new System.Action(() => { down_Progress_bar.Maximum = file_index; }));
            for (int i = 0; i < file_index; i++)
            {
                // Invoke waits for the UI thread, so the lambda reads i before the loop advances
                // it.
                Dispatcher.Invoke(new System.Action(() => { down_Progress_bar.Value = i; }));
                // Each request is the type byte followed by the packet index as two big-endian
                // bytes.
                Com_Datax[1] = (byte)((i >> 8) & 0xFF);
                Com_Datax[2] = (byte)((i >> 0) & 0xFF);
                USBSendBuff((byte)COMM.READING_FILE, Com_Datax.Length, Com_Datax);
                readbuf = USBReadBuff();
                // The length byte says how many of the packet's bytes follow.
                if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READING_FILE)
                    fs.Write(readbuf, 3, readbuf[2]);
            }

            // The file is closed before the end handshake, so it is complete even if the end reply
            // fails.
            fs.Close();

            // The end payload overwrites the type byte. The buffer is not used for packets again
            // after this.
            Com_Datax[0] = 0x4f;
            Com_Datax[1] = 0x4b;
            USBSendBuff((byte)COMM.READING_FILE_END, 2, Com_Datax);
            readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.READING_FILE_END && readbuf[2] == 0x02
                                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {
                // Shown from the worker thread only when the end command is acknowledged. Failure
                // shows nothing.
                MessageBox.Show("传输成功！！");
            }
        }

        /// <summary>
        /// 下载资料
        /// </summary>
        void down_source_file_threader()
        {
            // Copies the fields so that a later click replacing fs does not affect this transfer.
            FileStream fs = this.fs;
            byte file_type = this.file_type;

            byte[] Com_Data = new byte[61];
            // Header of 25 bytes: type, the file length as four big-endian bytes, then up to 20
            // bytes of file name. A 130-byte file sends 00 00 00 82 as its length.
            byte[] Com_Datas = new byte[25];
            Com_Datas[0] = file_type;                                                                 //bin类型标志
            Com_Datas[1] = (byte)((fs.Length >> 24) & 0xFF);
            Com_Datas[2] = (byte)((fs.Length >> 16) & 0xFF);
            Com_Datas[3] = (byte)((fs.Length >> 8) & 0xFF);
            Com_Datas[4] = (byte)(fs.Length & 0xFF);
            string[] txtname = fs.Name.Split('\\');
            // Only the part after the last backslash is sent, cut to the 20 bytes left in the
            // 25-byte header.
            Array.Copy(System.Text.Encoding.ASCII.GetBytes(txtname[txtname.Length - 1]), 0, Com_Datas, 5, Math.Min(txtname[txtname.Length - 1].Length, Com_Datas.Length - 5));   //获取字符串的ASCII码中间可以用拼音

            ////写入下载文件头，开始下载
            USBSendBuff((byte)COMM.DOWNLOAD_FILE_START, Com_Datas.Length, Com_Datas);
            // The start reply is read but not acted on, so the data packets go out even without an
            // acknowledgement.
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.DOWNLOAD_FILE_START && readbuf[2] == 0x02
                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B) //检查接收正确性
            {
            }
            ////////文件大小除以58，除尽后下一次发送总包数量，除不尽的话文件读出fs数组，对数组截取
            int file_index = (int)fs.Length / 58;
            this.Dispatcher.Invoke(new System.Action(() => { down_Progress_bar.Maximum = file_index; }));
            // The whole file is held in memory and filled with a single Read call.
            byte[] fbuff = new byte[fs.Length];
            fs.Read(fbuff, 0, (int)fs.Length);
            byte[] Com_Datax = new byte[61];
            // Byte 0 keeps the type for every data packet, and bytes 1 and 2 carry the packet
            // index, big-endian.
            Com_Datax[0] = file_type;

            for (int i = 0; i < file_index; i++)
            {
                ////////动态进度条显示方法
                System.Action act = new System.Action(() =>
                {
                   down_Progress_bar.Value = i;
                });
                // Invoke blocks until the bar is updated, so the captured i is still this
                // iteration's value.
                Dispatcher.Invoke(act);
                Com_Datax[1] = (byte)((i >> 8) & 0xFF);
                Com_Datax[2] = (byte)((i >> 0) & 0xFF);
                // Full packets always carry 58 data bytes, sent as a 61-byte payload.
                Array.Copy(fbuff, i * 58, Com_Datax, 3, 58);
                USBSendBuff((byte)COMM.DOWNLOAD_FILE, Com_Datax.Length, Com_Datax);


                readbuf = USBReadBuff();
                // Data acknowledgements are read but not acted on. A failed packet is not resent.
                if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.DOWNLOAD_FILE && readbuf[2] == 0x02
                                        && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
                {
                }


            }





            int dat = (int)fs.Length % 58;
            if (dat > 0)
            {
                // The remainder packet carries the index file_index, the one after the last full
                // packet, and its length counts the 3 leading bytes. A 130-byte file goes out as
                // packets 0, 1 and 2, the last one with 14 bytes of data.
                Com_Datax[1] = (byte)(((file_index) >> 8) & 0xFF);
                Com_Datax[2] = (byte)(((file_index)) & 0xFF);
                Array.Copy(fbuff, file_index * 58, Com_Datax, 3, dat);
                // Only dat + 3 bytes are copied into the report, so data left in the buffer from
                // the previous packet does not go out.
                USBSendBuff((byte)COMM.DOWNLOAD_FILE, dat + 3, Com_Datax);
                readbuf = USBReadBuff();
                if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.DOWNLOAD_FILE && readbuf[2] == 0x02
                                        && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
                {
                }


            }

            // The stream is closed before the end handshake, so the file is released whatever the
            // device answers.
            fs.Close();

            Com_Datax[0] = 0x4f;
            Com_Datax[1] = 0x4b;
            // The end payload is the two acknowledgement bytes, and the device's reply must echo
            // them back.
            USBSendBuff((byte)COMM.DOWNLOAD_FILE_END, 2, Com_Datax);
            readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.DOWNLOAD_FILE_END && readbuf[2] == 0x02
                                    && readbuf[3] == 0x4F && readbuf[4] == 0x4B)
            {
                MessageBox.Show("传输成功！！");
            }
        }

        /// <summary>
        /// 选择要文件路径
        /// </summary>
        /// <param name="save">选择保存路径（读取资料用）</param>
        /// <returns></returns>
        string openfile(bool save = false)
        {
            try
            {
                // Save mode uses a save dialog so that the read handlers can name a new file.
                // Otherwise an open dialog is used, which requires an existing file.
                FileDialog dlg = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog();
                dlg.DefaultExt = ".bin";
                // Three filter entries: .bin, .txt and all files. .bin is selected by default.
                dlg.Filter = "bin|*.bin|txt|*.txt|*.*|*.*";
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog() == true)
                {
                    if (dlg.FileName != "")
                    {
                        return (dlg.FileName);
                    }
                }
                // Returns null for a cancelled dialog, an empty name or any exception, and every
                // caller returns early on null.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region others funtion

        /// <summary>
        /// 密码字节转字符串到指定长度
        /// </summary>
        /// <param name="data"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        string ByteToString(byte[] data, int len)
        {
            // Concatenates the decimal text of the first len bytes with no separators. Bytes 0 to
            // 9 each give one digit, and larger values give two or three.
            string strs = "";
            for (int i = 0; i < len; i++)
            {
                strs += data[i].ToString();
            }
            return strs;
        }

        /// <summary>
        /// 字符串转字节数据
        /// </summary>
        /// <param name="str">要转换的字符串</param>
        /// <param name="len">要转换长度</param>
        /// <returns>返回数组</returns>
        byte[] StringToByte(string str, int len)
        {
            byte[] data;
            // Taking the first len characters with len equal to the string's length keeps the
            // whole string.
            str = str.Substring(0, len);
            data = System.Text.Encoding.Default.GetBytes(str);
            for (int i = 0; i < data.Length; i++)
            {
                // Byte arithmetic wraps, so only '0' to '9' map to 0 to 9. For example, '.' (46)
                // becomes 254.
                data[i] -= 48;
            }
            return data;

        }




        /// <summary>
        /// 查询动物数量
        /// </summary>
        /// <returns></returns>
        int AnimalInquirynum()
        {
            // Returns the tag count, or 0 when the reply fails its checks, and a count of 0 makes
            // the reading loops send nothing.
            int num;
            string sendbuf = "Inquiry";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.INQUIRE, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.INQUIRE && readbuf[2] == 0x02)                           //检查接收正确性
            {
                // The count is 16-bit big-endian: the bytes 01 2C give 256 + 44 = 300.
                num = readbuf[3] * 256 + readbuf[4];
                return num;
            }
            else
                return 0;

        }

        /// <summary>
        /// 查询动物动物比对数量
        /// </summary>
        /// <returns></returns>
        int AnimalInquiyComparednum()
        {
            // The same exchange and two-byte count as AnimalInquirynum, for the comparison store,
            // with 0 on a bad reply.
            string sendbuf = "Inquiry compared";
            Byte[] sendbufXX = System.Text.Encoding.ASCII.GetBytes(sendbuf);
            USBSendBuff((byte)COMM.INQUIRE_COMPARED, sendbuf.Length, sendbufXX);
            byte[] readbuf = USBReadBuff();
            if (readbuf[0] == 0x04 && readbuf[1] == (byte)COMM.INQUIRE_COMPARED && readbuf[2] == 0x02)                           //检查接收正确性
            {
                return readbuf[3] * 256 + readbuf[4];
            }
            else
                return 0;

        }

        /// <summary>
        /// 语言改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selecled_langaug_combox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switches the UI language by moving the chosen merged dictionary to the end of the
            // application's list, then saves the choice. Any failure, such as a dictionary not
            // being found, is swallowed.
            try
            {
                String requestedCulture = null;

                // The dictionaries are copied to a list first, so the search below does not run
                // over the collection that Remove and Add then change.
                List<ResourceDictionary> dictionaryList = new List<ResourceDictionary>();
                foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
                {
                    dictionaryList.Add(dictionary);
                }

                // Index 0 selects Chinese and 1 selects English. Any other index, including -1,
                // falls back to Chinese.
                switch (selecled_langaug_combox.SelectedIndex)
                {
                    case 0:
                        requestedCulture = @"language\ZH_Language.xaml";
                        break;
                    case 1:
                        requestedCulture = @"language\EN_Language.xaml";
                        break;
                    default:
                        requestedCulture = @"language\ZH_Language.xaml";
                        break;

                }

                ResourceDictionary resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));

                // WPF looks up a key in the merged dictionaries from last to first, so moving the
                // chosen dictionary to the end makes its strings win over the other language's.
                Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
                // The grid headers are plain strings, not resource references, so they are set
                // again after every switch.
                TitlIndex.Header = this.TryFindResource("titl_index") as string;
                TitlType.Header = this.TryFindResource("titl_type") as string;
                TitlMark.Header = this.TryFindResource("titl_mark") as string;
                TitlTime.Header = this.TryFindResource("titl_time") as string;
                TitlCard.Header = this.TryFindResource("titl_card") as string;

                
                // With no previous selection, RemovedItems is empty and the ini is left unchanged.
                // Once a selection exists, every later change rewrites the saved language.
                if (e.RemovedItems.Count > 0)  
                {
                    IniFilesHelp.IniFiles ini = new IniFilesHelp.IniFiles("./InitFile.ini");
                    ini.IniWritevalue("config", "language", selecled_langaug_combox.SelectedIndex.ToString());
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// loaded设置系统默认语言
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mainwindows_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // Setting the index from the ini raises SelectionChanged, which loads the matching
                // dictionary. A missing or non-numeric value throws and is caught, and the current
                // selection stays.
                IniFilesHelp.IniFiles ini = new IniFilesHelp.IniFiles("./InitFile.ini");
                if (ini.ExistINIFile())
                {                    
                    int language=Convert.ToInt32(ini.IniReadvalue("config", "language"));
                    selecled_langaug_combox.SelectedIndex = language;
                }
            }
            catch (Exception)
            {            
            }
        }


        #endregion

    }
}
