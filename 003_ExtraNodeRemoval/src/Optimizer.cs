/*
 * Rewrites a recorded step XML file in place by running four cleanup passes over the root's Step
 * elements and saving the result to the same path. OptimizedXml loads the file into the shared doc
 * and RootNode fields, then calls StepRemoval, ImageRemoval, RemoveMouseDown and RemoveExtraPopup
 * in that order. Each pass queries the steps again, so it sees what earlier passes removed. Every
 * pass walks from the first Step to the last through NextSibling and merges or deletes neighbours
 * through RootNode, so Steps are expected to be consecutive direct children of the root.
 */
using System;
using System.IO;
using System.Xml;

namespace ExtraNodeRemoval
{
    public class Optimizer
    {
        #region Member Variables
        /// <summary>
        /// Action text is compared with this value's ToString, which gives the decimal "2560", so
        /// keystroke steps must store their Action in decimal.
        /// </summary>
        const int WM_KEYPRESS = 0x0A00;
        /// <summary>
        /// LoadXml sets this field, and every pass depends on it, so no pass can run before a
        /// successful load.
        /// </summary>
        XmlElement RootNode;
        /// <summary>
        /// One document per Optimizer: each call to LoadXml replaces its contents with the file
        /// being optimized.
        /// </summary>
        XmlDocument doc = new XmlDocument();
        #endregion
        /// <summary>
        /// This is the starting point to optimize the xml file
        /// </summary>
        /// <param name="XmlFileName"></param>
        public void OptimizedXml(string XmlFileName)
        {
            // A missing file stops the run here, so nothing is changed or saved.
            if (!LoadXml(XmlFileName))
            {
                return;
            }
            // Start the optimization.
            StepRemoval();
            ImageRemoval();
            RemoveMouseDown();
            RemoveExtraPopup();
            // Overwrites the input file with the optimized document.
            doc.Save(XmlFileName);
        }

        /// <summary>
        /// This modules loads the xml file and points to root node
        /// </summary>
        /// <param name="XmlFileName"></param>
        /// <returns></returns>
        bool LoadXml(String XmlFileName)
        {
            if (!File.Exists(XmlFileName))
            {
                Console.WriteLine("{0} does not exist", XmlFileName);
                return false;
            }
            doc.Load(XmlFileName);
            RootNode = doc.DocumentElement;
            return true;
        }

        /// <summary>
        /// To remove the extra steps that generates key codes.
        /// </summary>
        void StepRemoval()
        {
            // The live list is used only to find the first and last Step. The walk itself follows
            // NextSibling, so removals during the loop do not shift it.
            XmlNodeList xmlSteps = RootNode.GetElementsByTagName("Step");
            if (xmlSteps.Count == 0)
            {
                return;
            }
            XmlNode currentStep = xmlSteps.Item(0);
            XmlNode lastStep = xmlSteps.Item(xmlSteps.Count - 1);

            // The loop ends when it reaches the last Step, so that step is only ever examined as
            // the next step, never as the current one.
            while (currentStep != null && currentStep != lastStep)
            {
                XmlNode currentStepAction = currentStep.SelectSingleNode("Action");
                // The sibling is read before any removal, because a removed node no longer has a
                // sibling to continue from.
                XmlNode nextStep = currentStep.NextSibling;
                XmlNode nextStepAction = nextStep.SelectSingleNode("Action");
                XmlNode currentStepImage = currentStep.SelectSingleNode("Image");
                XmlNode nextStepImage = nextStep.SelectSingleNode("Image");

                if (currentStepImage == null && nextStepImage == null)
                {
                    // If two successive keys are pressed for the same applicaion and have no images.
                    // Combine them to Single keystroke.
                    XmlNode currentStepNoOfTimes = currentStep.SelectSingleNode("NoOfTimes");
                    XmlNode nextStepNoOfTimes = nextStep.SelectSingleNode("NoOfTimes");
                    // A step without a NoOfTimes element counts as 0, so it can still be merged.
                    int CurrentNoOfTimes = 0;
                    int NextNoOfTimes = 0;
                    if (currentStepNoOfTimes != null)
                    {
                        CurrentNoOfTimes = Convert.ToInt32(currentStepNoOfTimes.InnerText);
                    }
                    if (nextStepNoOfTimes != null)
                    {
                        NextNoOfTimes = Convert.ToInt32(nextStepNoOfTimes.InnerText);
                    }
                    if (currentStepAction != null && nextStepAction != null)
                    {
                        // Only a keystroke followed by another keystroke, each repeated at most
                        // once, is merged.
                        if (currentStepAction.InnerText == WM_KEYPRESS.ToString())
                        {
                            if (nextStepAction.InnerText == WM_KEYPRESS.ToString()
                                && CurrentNoOfTimes <= 1
                                && NextNoOfTimes <= 1)
                            {
                                string currentWParam= currentStep.SelectSingleNode("Wparam").InnerText;
                                string nextWParam = nextStep.SelectSingleNode("Wparam").InnerText;
                                // Merging carries the text forward. With A "a" and B "b", B gets
                                // "ab" and A is dropped. If C "c" also qualifies, C becomes "abc",
                                // so a run of keystrokes collapses into its last step.
                                nextStep.SelectSingleNode("Wparam").InnerText = currentWParam + nextWParam;
                                RootNode.RemoveChild(currentStep);
                            }
                        }
                    }
                }
                currentStep = nextStep;
            }
        }

        /// <summary>
        /// To remove the consequent images.
        /// </summary>
        void ImageRemoval()
        {
            // Uses the same first-to-last walk as StepRemoval, after keystroke merging has already
            // shortened the list.
            XmlNodeList xmlSteps = RootNode.GetElementsByTagName("Step");
            if (xmlSteps.Count == 0)
            {
                return;
            }
            XmlNode currentStep = xmlSteps.Item(0);
            XmlNode lastStep = xmlSteps.Item(xmlSteps.Count - 1);

            while (currentStep != null && currentStep != lastStep)
            {
                XmlNode currentStepImage = currentStep.SelectSingleNode("Image");
                XmlNode nextStep = currentStep.NextSibling;
                XmlNode nextStepImage = nextStep.SelectSingleNode("Image");
                // Only the last step in a run of image steps is kept. For I1, I2, I3, I1 is
                // removed, then I2, and I3 stays.
                if (currentStepImage != null && nextStepImage != null)
                {
                    RootNode.RemoveChild(currentStep);
                }
                currentStep = nextStep;
            }
        }

        /// <summary>
        /// To remove WM_LBUTTONDOWN followed by WM_LBUTTONDBLCLK.
        /// </summary>
        void RemoveMouseDown()
        {
            XmlNodeList xmlSteps = RootNode.GetElementsByTagName("Step");
            if (xmlSteps.Count == 0)
            {
                return;
            }
            XmlNode currentStep = xmlSteps.Item(0);
            XmlNode lastStep = xmlSteps.Item(xmlSteps.Count - 1);

            while (currentStep != null && currentStep != lastStep)
            {
                XmlNode currentStepAction = currentStep.SelectSingleNode("Action");
                XmlNode nextStep = currentStep.NextSibling;
                if (currentStepAction != null)
                {
                    string sCurrentAction = currentStepAction.InnerText;
                    // Action text is parsed as a decimal number, so a left button down must be
                    // stored as "513" and a double click as "515".
                    int nCurrentAction = Convert.ToInt32(sCurrentAction);
                    XmlNode nextStepAction = nextStep.SelectSingleNode("Action");
                    if (nextStepAction != null)
                    {
                        string sNextAction = nextStepAction.InnerText;
                        int nNextAction = Convert.ToInt32(sNextAction);
                        // The button-down step is dropped and the double-click step that follows
                        // it is kept.
                        if (nCurrentAction == 0x201 && nNextAction == 0x203)  //WM_LBUTTONDOWN and WM_LBUTTONDBLCLK
                        {
                            RootNode.RemoveChild(currentStep);
                        }
                    }
                }
                currentStep = nextStep;
            }
        }

        /// <summary>
        /// To Remove the extra popup which appears for menu item.
        /// </summary>
        void RemoveExtraPopup()
        {
            XmlNodeList xmlSteps = RootNode.GetElementsByTagName("Step");
            if (xmlSteps.Count == 0)
            {
                return;
            }
            XmlNode currentStep = xmlSteps.Item(0);
            XmlNode lastStep = xmlSteps.Item(xmlSteps.Count - 1);

            while (currentStep != null && currentStep != lastStep)
            {
                XmlNode currentStepAction = currentStep.SelectSingleNode("Action");
                XmlNode currentStepMsaaNode = currentStep.SelectSingleNode("MSAA");
                // A step without an Action or MSAA element, such as an image step, is skipped.
                if (currentStepAction == null || currentStepMsaaNode == null)
                {
                    currentStep = currentStep.NextSibling;
                    continue;
                }
                XmlNode currentStepMsaaRoleText = currentStepMsaaNode.SelectSingleNode("MsaaRoleText");
                String currentStepMsaaRoleString = currentStepMsaaRoleText.InnerText;
                XmlNode currentStepMsaaName = currentStepMsaaNode.SelectSingleNode("MsaaName");
                String currentStepMsaaNameString = currentStepMsaaName.InnerText;
                String CurrentStepActionString = currentStepAction.InnerText;
                int CurrentStepActionInt = Convert.ToInt32(CurrentStepActionString);
                // Only a left button down on a menu item or menu button can start a removal.
                if (CurrentStepActionInt == 0x201)  //WM_LBUTTONDOWN
                {
                    if (currentStepMsaaRoleString.Equals("menu item") || currentStepMsaaRoleString.Equals("menu button"))
                    {
                        XmlNode nextStep = currentStep.NextSibling;
                        XmlNode nextStepAction = nextStep.SelectSingleNode("Action");
                        // If the next step has no Action, the walk moves on to it and the current
                        // step is not compared further.
                        if (nextStepAction == null)
                        {
                            currentStep = currentStep.NextSibling;
                            continue;
                        }
                        XmlNode nextStepMsaaNode = nextStep.SelectSingleNode("MSAA");
                        XmlNode nextStepMsaaRoleText = nextStepMsaaNode.SelectSingleNode("MsaaRoleText");
                        String nextStepMsaaRoleString = nextStepMsaaRoleText.InnerText;
                        XmlNode nextStepMsaaName = nextStepMsaaNode.SelectSingleNode("MsaaName");
                        String nextStepMsaaNameString = nextStepMsaaName.InnerText;
                        String nextStepActionString = nextStepAction.InnerText;
                        int nextStepActionInt = Convert.ToInt32(nextStepActionString);
                        // The next step must have Action 6 (stored as "6"), a menu item or menu
                        // button role, and the same MsaaName as the current step. When all three
                        // hold, the next step is removed and the current one is kept.
                        if (nextStepActionInt == 0x0006)
                        {
                            if (nextStepMsaaRoleString.Equals("menu item") || nextStepMsaaRoleString.Equals("menu button"))
                            {
                                if (currentStepMsaaNameString.Equals(nextStepMsaaNameString))
                                {
                                    // After the removal, currentStep.NextSibling points past the
                                    // removed step, so the walk resumes at the step that followed
                                    // it.
                                    RootNode.RemoveChild(nextStep);
                                }
                            }
                        }
                    }
                }
                // The walk advances one sibling whether or not a step was removed.
                currentStep = currentStep.NextSibling;
            }
        }
    }
}
