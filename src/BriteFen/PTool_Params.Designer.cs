namespace BriteFen {
    using System;
    
    
    public partial class PTool_Params : System.Windows.Forms.Form {
        private void UpdateItemDetail() {
            string fetchStr1, fetchStr2;
            int fetchInt;
            string xmlType;
            string xmlName;

            xmlType = null;
            xmlName = null;
            fetchStr1 = null;
            fetchStr2 = null;
            
            xmlType = m_FocusItem.getXmlTestType();
            xmlName = m_FocusItem.getXmlTestName();

            fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[0].Cells["Value"].Value.ToString();
            if (fetchStr1 == "True")
                m_FocusItem.setEnConsole(true);
            else
                m_FocusItem.setEnConsole(false);

            fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[1].Cells["Value"].Value.ToString();
            if (fetchStr1 == "True")
                m_FocusItem.setEnLog(true);
            else
                m_FocusItem.setEnLog(false);

            int index;
            double fetchLimit;
            double fetchLimit2;
            string appendText = null;
            string appendText2;
            if ((getTestIndex( xmlType, xmlName) == 1000))
            {
                m_FocusItem.setTestType("ConnepelreVan");
                m_FocusItem.setTestName("Connect");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                fetchInt = (int) Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setLowLimit(fetchInt);

                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 1001))
            {
                m_FocusItem.setTestType("ConnepelreVan");
                m_FocusItem.setTestName("Customer PID/VID");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setCSLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                fetchStr2 = fetchInt.ToString();
                appendText = appendText + fetchStr2;
                m_FocusItem.setStrValue(appendText);
            }
            if ((getTestIndex( xmlType, xmlName) == 1002))
            {
                m_FocusItem.setTestType("ConnepelreVan");
                m_FocusItem.setTestName("Reset Device");

                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 2000))
            {
                m_FocusItem.setTestType("DeviceInfo");
                m_FocusItem.setTestName("Check FWID");
                m_FocusItem.setSubType(15);

                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                fetchStr2 = fetchInt.ToString("X8");
                appendText = appendText + fetchStr2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                   fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                  fetchStr2 = fetchInt.ToString("X8");
                appendText = appendText + fetchStr2;

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2001))
            {
                m_FocusItem.setTestType("DeviceInfo");
                m_FocusItem.setTestName("Get HW/SN/FW");
                m_FocusItem.setSubType(107);

                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 2002))
            {
                m_FocusItem.setTestType("DeviceInfo");
                m_FocusItem.setTestName("AUTOCAL_GEN_CONF (HEX)");
                m_FocusItem.setSubType(200);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setLowLimit(fetchInt);

                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 2003))
            {
                m_FocusItem.setTestType("DeviceInfo");
                m_FocusItem.setTestName("Check Disable HID");
                m_FocusItem.setSubType(300);

                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 2004))
            {
                m_FocusItem.setTestType("DeviceInfo");
                m_FocusItem.setTestName("Check Vendor Code");
                m_FocusItem.setSubType(400);

                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 2200))
            {
                m_FocusItem.setTestType("BarCodeInfo");
                m_FocusItem.setTestName("Get BarCode");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 3000) || (getTestIndex( xmlType, xmlName) == 3001) || (getTestIndex( xmlType, xmlName) == 3100) || (getTestIndex( xmlType, xmlName) == 3101)
                || (getTestIndex( xmlType, xmlName) == 3200) || (getTestIndex( xmlType, xmlName) == 3201))
            {
                if ((getTestIndex( xmlType, xmlName) == 3000) || (getTestIndex( xmlType, xmlName) == 3001))
                    m_FocusItem.setTestType("OpenShort");
                else if ((getTestIndex( xmlType, xmlName) == 3100) || (getTestIndex( xmlType, xmlName) == 3101))
                    m_FocusItem.setTestType("OpenShort_Adv");
                else
                    m_FocusItem.setTestType("OpenShort_Cell");

                if ((getTestIndex( xmlType, xmlName) == 3000) || (getTestIndex( xmlType, xmlName) == 3100) || (getTestIndex( xmlType, xmlName) == 3200))
                {
                    m_FocusItem.setTestName("Open Short - Avg");
                }
                else if ((getTestIndex( xmlType, xmlName) == 3001) || (getTestIndex( xmlType, xmlName) == 3101) || (getTestIndex( xmlType, xmlName) == 3201))
                {
                    m_FocusItem.setTestName("Open Short - Std");
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";";
                appendText = appendText + fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 3300) || (getTestIndex( xmlType, xmlName) == 3301)
                || (getTestIndex( xmlType, xmlName) == 3302) || (getTestIndex(xmlType, xmlName) == 3303) ) 
            {
                m_FocusItem.setTestType("OpenShort");
                if (getTestIndex( xmlType, xmlName) == 3300)
                {
                    m_FocusItem.setTestName("Open Short - Line2Line");
                }
                else if (getTestIndex( xmlType, xmlName) == 3301)
                {
                    m_FocusItem.setTestName("Open Short - Dot2Dot");
                }
                else if (getTestIndex(xmlType, xmlName) == 3302)
                {
                    m_FocusItem.setTestName("Open Short - Double Drive");
                }
                else if (getTestIndex(xmlType, xmlName) == 3303)
                {
                    m_FocusItem.setTestName("Open Short - Double Drive Multiple");
                }

                index = 0;
                if ((getTestIndex( xmlType, xmlName) == 3300) || (getTestIndex( xmlType, xmlName) == 3301))
                {
                    index = 10; // 10 item
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setCSLimit(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setCDLimit(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setCSEdgeLimit(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setCDEdgeLimit(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setICEdgeChannel0(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setICEdgeChannel1(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setICEdgeChannel2(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setICEdgeLimit(fetchInt);

                    if (getTestIndex( xmlType, xmlName) == 3301)
                    {
                        index = index + 1;
                        fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                        if (fetchStr1.Length > 0)
                        {
                            fetchInt = Convert.ToInt32(fetchStr1);
                        }
                        else
                        {
                            fetchInt = 0;
                        }
                        m_FocusItem.setDotNumLimit(fetchInt);
                    }
                } 
                else if (getTestIndex( xmlType, xmlName) == 3302)
                {
                    index = 4; // 4 item  
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setLimit(fetchInt);
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setCDEdgeLimit(fetchInt);
                }
                else if (getTestIndex(xmlType, xmlName) == 3303)
                {
                    index = 4; // 4 item  
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setLimit(fetchInt);
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 1;
                    }
                    m_FocusItem.setDriveNumLimit(fetchInt);
                }


                fetchInt = index;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                index = index + 1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();
                appendText = appendText + ";";
                appendText = appendText + fetchStr1;
                index = index + 1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                index = index + 1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                index = index + 1;
                if (getTestIndex( xmlType, xmlName) == 3302)
                {
                    fetchInt = index;
                    index = index + 1;

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[fetchInt].Cells["Value"].Value.ToString();
                    appendText = appendText + ";";
                    appendText = appendText + fetchStr1;
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 4000) || (getTestIndex( xmlType, xmlName) == 4100))
            {
                m_FocusItem.setTestType("NoiseTest");
                if (getTestIndex( xmlType, xmlName) == 4000) 
                    m_FocusItem.setTestName("ADC Level - Min");
                else
                    m_FocusItem.setTestName("Noise Level - Min");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);                   
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                if (getTestIndex( xmlType, xmlName) == 4000)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                    appendText = appendText + ";";
                    appendText = appendText + fetchStr1;

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                    appendText = appendText + ";";
                    appendText = appendText + fetchStr1;

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                    appendText = appendText + ";";
                    appendText = appendText + fetchStr1;

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                    appendText = appendText + ";";
                    appendText = appendText + fetchStr1;
                }                 
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 4001) || (getTestIndex( xmlType, xmlName) == 4101) )
            {
                m_FocusItem.setTestType("NoiseTest");
                if (getTestIndex( xmlType, xmlName) == 4001) 
                    m_FocusItem.setTestName("ADC Level - Max");
                else
                    m_FocusItem.setTestName("Noise Level - Max");

                m_FocusItem.setLowLimit(0);
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);                   
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                fetchInt = (int) Module1.HexStr0x2Int(fetchStr1 );
               
                m_FocusItem.setICNode0(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);  

                m_FocusItem.setICNode1(fetchInt);
            }
            else if ((getTestIndex( xmlType, xmlName) == 5000))
            {   
                m_FocusItem.setTestType("SetupConfig");
                m_FocusItem.setTestName("Program Flash (XMLS)");
               
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 5001))
            {   
                m_FocusItem.setTestType("SetupConfig");
                m_FocusItem.setTestName("Compare Flash (XMLS)");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 5002))
            {   
                m_FocusItem.setTestType("SetupConfig");
                m_FocusItem.setTestName("Enable HID");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);
            }
            else if ((getTestIndex( xmlType, xmlName) == 5006))
            {
                m_FocusItem.setTestType("SetupConfig");
                m_FocusItem.setTestName("Program RAM (XMLS)");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6000))
            {
                m_FocusItem.setTestType("ProgFlash");
                m_FocusItem.setTestName("Program Firmware");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1=="True")
                {
                   fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                try
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                    if (fetchStr1 == "True")
                    {
                        appendText = appendText + ";1";
                    }
                    else
                    {
                        appendText = appendText + ";0";
                    }
                }
                catch (Exception)
                {
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6001))
            {
                m_FocusItem.setTestType("ProgFlash");
                m_FocusItem.setTestName("Compare Firmware");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6002))
            {
                m_FocusItem.setTestType("ProgFlash");
                m_FocusItem.setTestName("Program WIF");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1=="True")
                {
                   fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1=="True")
                {
                   fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                try
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                    if (fetchStr1 == "True")
                    {
                        appendText = appendText + ";1";
                    }
                    else
                    {
                        appendText = appendText + ";0";
                    }
                }
                catch (Exception)
                {
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6003))
            {
                m_FocusItem.setTestType("ProgFlash");
                m_FocusItem.setTestName("Compare WIF");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6100))
            {
                m_FocusItem.setTestType("ProgBridgeFlash");
                m_FocusItem.setTestName("Program Bridge Firmware");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1=="True")
                {
                   fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6101))
            {
                m_FocusItem.setTestType("ProgBridgeFlash");
                m_FocusItem.setTestName("Compare Bridge Firmware");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6102))
            {
                m_FocusItem.setTestType("ProgBridgeFlash");
                m_FocusItem.setTestName("Get Bridge Firmware Version");
            }
            else if ((getTestIndex( xmlType, xmlName) == 6103))
            {
                m_FocusItem.setTestType("ProgBridgeFlash");
                m_FocusItem.setTestName("Get Bridge Firmware CRC");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 7000))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Draw Test");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 7001))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Draw Frame/Cross Advanced Test");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" +  fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[12].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
               
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 7002))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Draw Frame/Cross Simple Test");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
               
                m_FocusItem.setStrValue(appendText);
            }
           else if ((getTestIndex( xmlType, xmlName) == 7003))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Four Points Test");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
               
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 7004))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Ten Fingers Test");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
               
                m_FocusItem.setStrValue(appendText);
            }
            else   if ((getTestIndex( xmlType, xmlName) == 7005))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Stylus(Pen) Test");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
               if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[12].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 8000))
            {
                m_FocusItem.setTestType("SetupPIDVID");
                m_FocusItem.setTestName("Program PID/VID");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                fetchInt = (int) Module1.HexStr0x2Int(fetchStr1);
               
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                fetchInt = (int) Module1.HexStr0x2Int(fetchStr1);
               
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    m_FocusItem.setStrValue("1");
                }
                else
                {
                    m_FocusItem.setStrValue("0");
                }
            }
          else  if ((getTestIndex(xmlType, xmlName) == 8001))
            {
                m_FocusItem.setTestType("SetupPIDVID");
                m_FocusItem.setTestName("Compare PID/VID");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                   
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                   fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);

                m_FocusItem.setLowLimit(fetchInt);

                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 9000))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Calibration");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    m_FocusItem.setLowLimit(1);
                }
                else
                {
                    m_FocusItem.setLowLimit(0);
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    m_FocusItem.setHighLimit(1);
                }
                else
                {
                    m_FocusItem.setHighLimit(0);
                }

                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 9001))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Show Touch Data");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    m_FocusItem.setLowLimit(1);
                }
                else
                {
                    m_FocusItem.setLowLimit(0);
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9003))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Show Gaussian");
                m_FocusItem.setLowLimit(15);
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                index = 3;
                for (int i = 0; i < 5; i++)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();

                    if (i == 0)
                        appendText = fetchStr1;
                    else
                        appendText = appendText + ";" + fetchStr1;
                    index = index + 1;                    
                }

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9005))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Show Ref Image");
                m_FocusItem.setLowLimit(15);
                m_FocusItem.setHighLimit(1);

                index = 2;
                for (int i = 0; i < 3; i++)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();

                    if (i == 0)
                        appendText = fetchStr1;
                    else
                        appendText = appendText + ";" + fetchStr1;
                    index = index + 1;                    
                }

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9002))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Get X/Y Value");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 9004))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("DX/DY Manual");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit = 1;
                }
                m_FocusItem.setLowLimit(fetchLimit);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit2 = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit2 = 1;
                }
                m_FocusItem.setHighLimit(fetchLimit2);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 9006))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Save Raw Data");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 1;
                }
                m_FocusItem.setLowLimit(fetchInt);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9007))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Local Min Check");

                m_FocusItem.setLowLimit(15);
                m_FocusItem.setHighLimit(1);

                index = 2;
                 for (int i = 0; i < 1; i++)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();

                    if (i == 0)
                        appendText = fetchStr1;
                    else
                        appendText = appendText + ";" + fetchStr1;
                    index = index + 1;                    
                }
               
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9008))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Remove Mask");
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9009))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Set Mask");
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9010))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Use Global Reference Image");
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 1101))
            {
                m_FocusItem.setTestType("PanelShift");
                m_FocusItem.setTestName("Measure Spots");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit = 1;
                }
                m_FocusItem.setLowLimit(fetchLimit);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit2 = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit2 = 1;
                }
                m_FocusItem.setHighLimit(fetchLimit2);

                index = 4;
                for (int i = 0; i < 4; i++)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();

                    if (i == 0)
                        appendText = fetchStr1;
                    else
                        appendText = appendText + ";" + fetchStr1;
                    index = index + 1;                     
                }

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 1102))
            {
                m_FocusItem.setTestType("PanelShift");
                m_FocusItem.setTestName("Measure Edge Corner");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit = 1;
                }
                m_FocusItem.setLowLimit(fetchLimit);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit2 = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit2 = 1;
                }
                m_FocusItem.setHighLimit(fetchLimit2);

                index = 4;
                for (int i = 0; i < 2; i++)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();

                    if (i == 0) 
                        appendText = fetchStr1;
                    else
                    {
                        if (fetchStr1 == "True")
                        {
                            appendText = appendText + ";1";
                        }
                        else
                        {
                            appendText = appendText + ";0";
                        }
                    }

                    index = index + 1;                    
                }

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 1103))
            {
                m_FocusItem.setTestType("PanelShift");
                m_FocusItem.setTestName("Inverse Edge Corner");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    m_FocusItem.setLowLimit(1);
                }
                else
                {
                    m_FocusItem.setLowLimit(0);
                }
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            
            else if ((getTestIndex( xmlType, xmlName) == 2100))
            {   
                m_FocusItem.setTestType("ShortCheck");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 90;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 127;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[12].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[13].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[14].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[15].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[16].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[17].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2101))
            {   
                m_FocusItem.setTestType("ShortCheck");
                m_FocusItem.setLowLimit(0);
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 79;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[12].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[13].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                fetchStr2 = fetchStr1;
                appendText = appendText + ";" + fetchStr2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[14].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2102))
            {   
                m_FocusItem.setTestType("ShortCheck");
                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                fetchStr2 = fetchStr1;
                appendText = appendText + ";" + fetchStr2;
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2103)) 
            {   
                m_FocusItem.setTestType("ShortCheck");
                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2105))
            {   
                m_FocusItem.setTestType("ShortCheck");
                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2106))
            {   
                m_FocusItem.setTestType("ShortCheck");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }           
            else if ((getTestIndex( xmlType, xmlName) == 2107))
            {   
                m_FocusItem.setTestType("ShortCheck");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 16;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 1000;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2108))
            {   
                m_FocusItem.setTestType("ShortCheck");
                m_FocusItem.setHighLimit(0);
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2109))
            {   
                m_FocusItem.setTestType("ShortCheck");
                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2110))
            {   
                m_FocusItem.setTestType("ShortCheck");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit = 0;
                }
                m_FocusItem.setLowLimit(fetchLimit);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 130;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[12].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                m_FocusItem.setStrValue(appendText);
            }
        }
    }
}
