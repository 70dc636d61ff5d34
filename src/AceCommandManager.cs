using System;
using System.Collections.Generic;

using Aoc;

using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// AceCommandManager is the Class that handles the undo and redo commands for the Ace Framework.
	/// It is a singleton and is accessed through the Instance property. The AceCommandManager
	/// allows the application to do "Do and Undo" for different events that occur in the ace.
	/// Note that the command manager is not multiple levels or multiple function. That is if
	/// the command is executed and undone repeatedly it will always return to the same location
	/// like a stack rewind.
	/// </summary>
	public class AceCommandManager 
	{
		private static AceCommandManager m_AceCmdManager;
		
		private int m_UndoListLocation;

		private List<ICommand> m_UndoList = new List<ICommand>();
		
		private AceCommandManager()
		{
			m_UndoListLocation = -1;
		}

		/// <summary>
		/// Gets the AceCommandManager single instance.
		/// </summary>
		public static AceCommandManager Instance
		{
			get
			{
				if (m_AceCmdManager == null) 
				{
					m_AceCmdManager = new AceCommandManager();
				}
				return m_AceCmdManager;
			}
		}
		
		/// <summary>
		/// Adds an action implemented as an ICommand interface to the Undo list.
		/// </summary>
		/// <param name="command">The ICommand instance that handles the execution and
		/// the undo of the action</param>
		/// <param name="execute">If true a command is executed. If false, the command
		/// is just added to the Undo list</param>
		public void AddToUndoList(ICommand command, bool execute)
		{
			if (execute)
			{
				try 
				{
					command.Execute();
				} 
				catch(Exception e) 
				{
					if (command is NewControlCommand)
					{
						NewControlCommand newControlCommand = (NewControlCommand) command;
						Object source = newControlCommand.Source;
						Logger.WriteException(e);
					}
					else
					{
						Logger.WriteException(e, "Failed to execute command");
					}
					try
					{
						command.UnExecute();
					} catch {}
					return;
				}
				IxnelixGui.Dirty = true;
			}
	
			if (command.CanUndo)
			{
				AdjustListToLocation();
				
				m_UndoList.Add (command);
				m_UndoListLocation = m_UndoList.Count -1;
			}
		}

		/// <summary>
		/// Internal function to adjust the undo list to a specific location in the list.
		/// Note that the "location" is not ALWAYS the end of the list.
		/// </summary>
		private void AdjustListToLocation()
		{
			if (m_UndoListLocation == -1)
			{
				m_UndoList.Clear();
				return;
			} 
			if (m_UndoListLocation < m_UndoList.Count -1)
			{
				m_UndoList.RemoveRange (m_UndoListLocation + 1, m_UndoList.Count - m_UndoListLocation - 1);
			}
		}
		
		/// <summary>
		/// Property. Holds true if "Undo" is possible.
		/// </summary>
		public bool CanUndo
		{
			get
			{
				return (m_UndoListLocation > -1);
			}
		}
		
		/// <summary>
		/// Get the last executed command implmeneted as an ICommand interface, and execute its undo.
		/// </summary>
		public void Undo()
		{
			if (!CanUndo)
			{
				return;
			}
			m_UndoList[m_UndoListLocation--].UnExecute();
		}
		
		/// <summary>
		/// Property. Holds true if the "redo" is possible.
		/// </summary>
		public bool CanRedo
		{
			get
			{
				return (m_UndoListLocation < m_UndoList.Count-1);
			}
		}		

		/// <summary>
		/// Get the last undone command implmeneted as an ICommand interface, and execute 
		/// the execute of the command again.
		/// </summary>
		public void Redo()
		{
			if (!CanRedo)
			{
				return;
			}
			
			m_UndoListLocation = Math.Min(m_UndoListLocation + 1, m_UndoList.Count -1);
			m_UndoList[m_UndoListLocation].Execute();
		}
		
		/// <summary>
		/// Clear the undo list.
		/// </summary>
		public void Clear()
		{
			m_UndoListLocation = -1;
			m_UndoList.Clear();
		}
		
		/// <summary>
		/// Get a list of all the commands from the latest to the earliest.
		/// </summary>
		/// <returns>A list of all the commands from the latest to the earliest</returns>
		public List<ICommand> GetUndoList()
		{
			List<ICommand> list = new List<ICommand>();
			for(int i = m_UndoListLocation; i >= 0; i--)
			{
				list.Add ((ICommand) m_UndoList[i]);
			}
			return list;
		}
		
		/// <summary>
		/// Get a list of all the commands from the latest executed to the last that could be redone.
		/// </summary>
		/// <returns>a list of all the commands from the latest executed to the last that could be redone</returns>
		public List<ICommand> GetRedoList()
		{
			List<ICommand> list = new List<ICommand>();
			for(int i = m_UndoListLocation+1; i < m_UndoList.Count; i++)
			{
				list.Add ((ICommand) m_UndoList[i]);
			}
			return list;
		}
	} 
}
