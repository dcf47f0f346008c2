/*
 * Holds an object's behaviour as an ordered forest of Param nodes, each pairing a condition with a
 * list of commands; each update walks the forest and returns the command list of the first leaf it
 * can reach. Nodes come from Add, from copying another gambit, from JSON, or from one of the
 * built-in Template builders, and their conditions are registered with the appGambitController as
 * they are added and unregistered on Remove. A gambit may instead link to another element's
 * gambit: without the copy flag Update delegates to the linked one, with it the linked tree is
 * duplicated locally. Delayed condition resets queued by CallReset are timed with
 * sysTimerManager.DeltaTime inside Update. Encode writes at most one of link, template name or
 * node list, Decode reads them back in that priority, and DecodeLink runs afterwards to fill a
 * copied link.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Param nodes hold no reference back to their parent, so a child's parent is found with
/// FindParamRoot and must be passed explicitly to Remove and Swap.
/// </summary>
public class appGambit {
	//--------------------------------working-----------------------------------------------
    //--------------------------------------------------------------------------------------
    public void ConditionReset() {
        // Calls Param.Reset on every root, which resets each node's condition down the whole tree;
        // queued entries in m_ResetEvent are left in place and still fire when their time runs
        // out.
        for ( int i = 0, n = m_List.Count; i < n; i++ ) {
            m_List[i].Reset();
        }
    }
    
    //--------------------------------------------------------------------------------------
    public class ResetEvent {
        /// <summary>
        /// Seconds accumulated so far: Update adds sysTimerManager.DeltaTime on each call and, once
        /// this reaches timeMax, resets cond and drops the entry.
        /// </summary>
        public float                time;
        public float                timeMax;
        public appGambitCondition   cond;
        
        //------------------------------------------------------
        public ResetEvent( float _time, appGambitCondition _cond ) {
            // The timer always starts from zero; the requested delay is stored as the deadline.
            this.time       = 0.0f;
            this.timeMax    = _time;
            this.cond       = _cond;
        }
    }
    
    /// <summary>
    /// Pending delayed resets, at most one per condition, because CallReset restarts an existing
    /// entry instead of adding a second one.
    /// </summary>
    private List<ResetEvent>    m_ResetEvent    = new List<ResetEvent>();
    /// <summary>
    /// Set through SetPause; while true, both Update overloads return null unless called with
    /// force.
    /// </summary>
    private bool                m_Pause;
    
    /// <summary>
    /// controller may be null, in which case nodes are built without registering their conditions.
    /// element is read by Update (hasOwner), by the link lookups and by Encode.
    /// </summary>
    public appGambit( appGambitController controller, appObjectElement element ) {
        m_Controller    = controller;
        m_Element       = element;
    }
    
    /// <summary>
    /// Builds a duplicate that shares the source's controller and element; the nodes are rebuilt
    /// through Copy, so every condition and command here is a new object, registered with the
    /// shared controller when there is one.
    /// </summary>
    public appGambit( appGambit src ) {
        m_Controller    = src.m_Controller;
        m_Element       = src.m_Element;
        
        // When the source carries a template, Copy rebuilds that template after copying the nodes;
        // SetLink below then records NONE without clearing the tree, so the duplicate keeps the
        // built nodes and would encode them as an explicit list.
        Copy( src );

        // Linking comes after Copy because a template rebuild inside Copy sets m_Link to null;
        // this restores the source's link, or leaves null when it had none.
        SetLink( src.GetLink() );
        // Acts only when a link exists: true copies the linked tree into this gambit again, false
        // clears the nodes built by Copy so that Update delegates to the link.
        SetLinkCopy( src.GetLinkCopy() );
    }
    
    /// <summary>
    /// Read by Param.Decode to register the conditions of decoded child nodes.
    /// </summary>
    public appGambitController  controller { get { return m_Controller; } }

    //--------------------------------config------------------------------------------------
    //--------------------------------------------------------------------------------------
    //-----------------
    public bool isContinue { get; set; }
    public bool isWaitNeutral { get; set; }

    //-----------------
    public List<appGambitCommand> CommandList { get { return m_CommandList; } }
    /// <summary>
    /// Result of the latest Update(bool) walk and the found-flag for UpdateParam(Param): once it is
    /// non-null, every remaining branch is skipped. Update(bool, Type) never sets it.
    /// </summary>
    private List<appGambitCommand> m_CommandList = null;
    /// <summary>
    /// Returns the live root list, so changes made through it bypass Add and Remove and the
    /// controller registration they perform.
    /// </summary>
    public List<Param> List { get { return m_List; } }
    
    //-----------------
    public void Initialize() {}
    /// <summary>
    /// Empties the gambit: every root and its subtree is removed (conditions unregistered and
    /// released), the work slots are zeroed and the template is forgotten. m_Link and m_Copy are
    /// left as they are.
    /// </summary>
    public void Clear() {
        // Iterates over a snapshot because Remove(null, param) deletes the root from m_List while
        // the loop runs.
        Param[] param = m_List.ToArray();
        for ( int i = 0; i < param.Length; i++ ) {
            Remove( param[i] );
        }

        m_List.Clear();
        
        // Zeroes the slots read by GetWork; with WORK_MAX at 4 these are indices 0 to 3.
        for ( int i = 0; i < WORK_MAX; i++ ) {
            m_Works[i] = 0;
        }

        m_Template = Template.NONE;
    }
    
    //-----------------
    public void Copy( appGambit src ) {
        // Copy always starts from an empty tree, so Copy(null) just clears this gambit.
        Clear();

        if ( src != null ) {
            // Each source root is rebuilt as a new root here, keeping the source order and
            // therefore the evaluation priority.
            for ( int i = 0; i < src.m_List.Count; i++ ) {
                CopyParam( null, src.m_List[i] );
            }
            
            // For a template other than NONE this runs SetupTemplate, which clears the nodes just
            // copied, rebuilds the template tree and sets m_Link to null and m_Copy to false.
            SetTemplate( src.GetTemplate() );
        }
    }
    
    //-----------------
    public void CopyParam( Param root, Param src ) {
        // Only command types are collected; the new commands are created from these types, so
        // values held by the source commands are not carried over.
        appGambitCommand.Type[] cmdType = new appGambitCommand.Type[src.cmd.Count];
        for ( int i = 0; i < src.cmd.Count; i++ ) {
            cmdType[i] = src.cmd[i].GetCommandType();
        }
        
        // The new node is appended under root (or as a root when root is null) and is always
        // enabled, whatever src.enabled was.
        Param param = Add( root, src.cond.GetConditionType(), cmdType );

        //-------------
        if ( param != null ) {
            // Condition values, unlike command values, are copied from the source condition.
            param.cond.Copy( src.cond );
        }

        //-------------
        if ( src.childs != null ) {
            // Children are rebuilt under the new node in their original order. If Add returned
            // null because the condition type could not be created, param is null and these
            // children become roots instead.
            for ( int i = 0; i < src.childs.Length; i++ ) {
                CopyParam( param, src.childs[i] );
            }
        }
    }

    //--------------------------------------------------------------------------------------
    public void Release() {
        // Same teardown as Clear except that m_Template keeps its value, so GetTemplate still
        // reports the template after the nodes are gone.
        Param[] param = m_List.ToArray();
        for ( int i = 0; i < param.Length; i++ ) {
            Remove( param[i] );
        }
        
        m_List.Clear();
        
        for ( int i = 0; i < WORK_MAX; i++ ) {
            m_Works[i] = 0;
        }
    }
    
    //-----------------
    private void UpdateParam( Param param ) {
        // A node is entered only when both its own enabled flag and its condition's enabled flag
        // are set. A node with children never yields its own cmd list: its children are searched
        // in order, and if none yields, the walk moves on to the node's next sibling.
        if ( param != null && param.enabled && param.cond.enabled ) {
            if ( param.childs != null ) {
                for ( int i = 0; i < param.childs.Length; i++ ) {
                    UpdateParam( param.childs[i] );
                    
                    // Stops at the first child subtree that produced a command list; later
                    // siblings have lower priority.
                    if ( m_CommandList != null ) {
                        break;
                    }
                }
            }
            else if ( m_CommandList == null ) {
                // Leaf reached: its command list becomes the result. Example: with roots [dead
                // check, state-1 group] and the dead check's condition not enabled, the walk
                // enters the state-1 group and the first enabled leaf inside it wins.
                m_CommandList = param.cmd;
                return;
            }
        }
    }
    
    //-----------------
    public List<appGambitCommand> Update( bool force ) {
        // Nothing is evaluated while paused (unless forced) or while the element has no owner; the
        // reset timers do not advance in that case either.
        if ( ( !force && m_Pause ) || !m_Element.hasOwner ) {
            return null;
        }

        // A linked gambit that is not a copy runs the linked tree instead, with the link's own
        // pause flag, owner check and reset timers; this gambit's m_ResetEvent does not advance.
        if ( m_Link != null && !m_Copy ) {
            return m_Link.Update( force );
        }

        // Advances each delayed reset by one frame. Example: timeMax 0.01 and DeltaTime 0.016 give
        // time 0.016 on the first call, so the condition is reset and the entry removed in that
        // same update.
        for ( int i = 0; i < m_ResetEvent.Count; i++ ) {
            ResetEvent io = m_ResetEvent[i];
            
            io.time += sysTimerManager.DeltaTime;
            
            if ( io.time >= io.timeMax ) {
                io.cond.Reset();
                // Removing shifts later entries down by one; decrementing i makes the loop look at
                // the entry that moved into this slot.
                m_ResetEvent.RemoveAt( i );
                i--;
            }
        }
        
        // Cleared before the walk so that UpdateParam can treat non-null as already found.
        m_CommandList = null;

        // Roots are tried in list order, so earlier roots, and earlier Add calls, take priority.
        for ( int i = 0, n = m_List.Count; i < n; i++ ) {
            UpdateParam( m_List[i] );
            
            if ( m_CommandList != null ) {
                break;
            }
        }

        // Returns the winning node's own cmd list rather than a copy, or null when no leaf was
        // reached.
        return m_CommandList;
    }

    /// <summary>
    /// Variant of the walk that skips every node whose condition type differs from conditionType,
    /// so a leaf is returned only when the type matches on its whole path from the root.
    /// </summary>
    private List<appGambitCommand> UpdateParam( Param param, appGambitCondition.Type conditionType ) {
        if ( param != null && param.enabled && param.cond.GetConditionType() == conditionType && param.cond.enabled ) {
            if ( param.childs != null ) {
                for ( int i = 0; i < param.childs.Length; i++ ) {
                    List<appGambitCommand> cmdList = UpdateParam( param.childs[i], conditionType );
                    
                    if ( cmdList != null ) {
                        return cmdList;
                    }
                }
            }
            else {
                // First matching leaf wins; its list is returned directly instead of through
                // m_CommandList.
                return param.cmd;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Same guards and link delegation as Update(bool), but limited to one condition type and
    /// leaving m_CommandList untouched.
    /// </summary>
    public List<appGambitCommand> Update( bool force, appGambitCondition.Type conditionType ) {
        if ( ( !force && m_Pause ) || !m_Element.hasOwner ) {
            return null;
        }

        if ( m_Link != null && !m_Copy ) {
            return m_Link.Update( force, conditionType );
        }

        // Each call advances the reset timers, so calling both Update overloads in one frame adds
        // DeltaTime twice.
        for ( int i = 0; i < m_ResetEvent.Count; i++ ) {
            ResetEvent io = m_ResetEvent[i];
            
            io.time += sysTimerManager.DeltaTime;
            
            if ( io.time >= io.timeMax ) {
                io.cond.Reset();
                m_ResetEvent.RemoveAt( i );
                i--;
            }
        }
        
        // Roots are tried in order and the first non-null command list is returned.
        for ( int i = 0, n = m_List.Count; i < n; i++ ) {
            List<appGambitCommand> cmdList = UpdateParam( m_List[i], conditionType );
            
            if ( cmdList != null ) {
                return cmdList;
            }
        }

        return null;
    }

    //--------------------------------------------------------------------------------------
    public void Swap( Param root, int i, int j ) {
        // With no parent the indices refer to the root list; they are not checked and must be in
        // range, since List indexing throws otherwise.
        if ( root == null ) {
            Param temp  = m_List[j];
            m_List[j]   = m_List[i];
            m_List[i]   = temp;
        }
        //-------------
        else {
            // Reorders two siblings under root, changing which one is evaluated first.
            Param temp          = root.childs[j];
            root.childs[j]      = root.childs[i];
            root.childs[i]      = temp;
        }
    }
    /// <summary>
    /// Shorthand for swapping two roots.
    /// </summary>
    public void Swap( int i, int j ) {
        Swap( null, i, j );
    }
    
    //-----------------
    public Param Add( Param root, appGambitCondition.Type condType, appGambitCommand.Type cmdType ) {
        // Builds one node with a single command. When the condition type cannot be created,
        // nothing is added and null is returned, so callers that use the result at once, as the
        // template builders do, need a creatable type.
        appGambitCondition condition = appGambitCondition.CreateCondition( this, condType );
        
        if ( condition != null ) {
            Param param     = new Param();
            param.enabled   = true;
            param.cond      = condition;

            appGambitCommand command = appGambitCommand.CreateCommand( this, cmdType );
            param.cmd.Add( command );

            // Roots go to the end of m_List; children are appended to root.childs, which grows by
            // one element per call.
            if ( root == null ) {
                m_List.Add( param );
            }
            else {
                // First child: the array is created with room for exactly one node.
                if ( root.childs == null ) {
                    root.childs = new Param[1];
                }
                else {
                    Array.Resize( ref root.childs, root.childs.Length + 1 );
                }
                
                // The new node takes the last slot, so it is evaluated after all its existing
                // siblings.
                root.childs[root.childs.Length - 1]   = param;
            }
            
            // Registration happens only when a controller exists; Remove unregisters under the
            // same condition.
            if ( m_Controller != null ) {
                m_Controller.AddCondition( condition );
            }

            return param;
        }
        
        return null;
    }
    /// <summary>
    /// Same as the single-command Add, but the node gets one command per entry of cmdType, in
    /// order, and Update returns the whole list for this node.
    /// </summary>
    public Param Add( Param root, appGambitCondition.Type condType, appGambitCommand.Type[] cmdType ) {
        appGambitCondition condition = appGambitCondition.CreateCondition( this, condType );
        
        if ( condition != null ) {
            Param param     = new Param();
            param.enabled   = true;
            param.cond      = condition;

            foreach ( appGambitCommand.Type type in cmdType ) {
                param.cmd.Add( appGambitCommand.CreateCommand( this, type ) );
            }

            if ( root == null ) {
                m_List.Add( param );
            }
            else {
                if ( root.childs == null ) {
                    root.childs = new Param[1];
                }
                else {
                    Array.Resize( ref root.childs, root.childs.Length + 1 );
                }
                
                root.childs[root.childs.Length - 1]   = param;
            }
            
            if ( m_Controller != null ) {
                m_Controller.AddCondition( condition );
            }
            
            return param;
        }
        
        return null;
    }
    /// <summary>
    /// Convenience for nodes that return two commands together, such as the paired state changes in
    /// the Lv3 templates.
    /// </summary>
    public Param Add( Param root, appGambitCondition.Type condType, appGambitCommand.Type cmdType1, appGambitCommand.Type cmdType2 ) {
        appGambitCommand.Type[] types    = new appGambitCommand.Type[2];
        types[0]    = cmdType1;
        types[1]    = cmdType2;
        
        return Add( root, condType, types );
    }
    /// <summary>
    /// Adds a root node; used by the small templates.
    /// </summary>
    public Param Add( appGambitCondition.Type condType, appGambitCommand.Type cmdType ) {
        return Add( null, condType, cmdType );
    }
    //-----------------
    public void Remove( Param root, Param param ) {
        //------------- 
        if ( param.childs != null ) {
            // i goes back to 0 on each pass because Remove(param, child) deletes the first child
            // and shrinks param.childs by one; the loop ends when the array is empty. Example:
            // three children take three passes.
            for ( int i = 0; i < param.childs.Length; i = 0 ) {
                Remove( param, param.childs[i] );
            }
            
            param.childs        = null;
        }

        // The condition is unregistered from the controller before Release, and cond is then set
        // to null, so a later Remove of the same node skips this block.
        if ( param.cond != null ) {
            if ( m_Controller != null ) {
                m_Controller.RemoveCondition( param.cond );
            }
            
            param.cond.Release();
            
            param.cond          = null;
        }
        
        // root must be the node's real parent, or null for a root; FindParamRoot returns exactly
        // that. With a wrong parent the node is not detached.
        if ( root == null ) {
            m_List.Remove( param );
        }
        else {
            // A found child is removed by shifting the rest left and shrinking the array by one.
            // Example: [a, b, c] without b becomes [a, c].
            for ( int i = 0; i < root.childs.Length; i++ ) {
                if ( root.childs[i] == param ) {
                    for ( int j = i; j < ( root.childs.Length - 1 ); j++ ) {
                        root.childs[j] = root.childs[j + 1];
                    }
                    
                    Array.Resize( ref root.childs, root.childs.Length - 1 );
                }
            }
        }
    }
    /// <summary>
    /// Removes a root node with its whole subtree.
    /// </summary>
    public void Remove( Param param ) {
        Remove( null, param );
    }
    public void RemoveChild( Param root ) {
        //------------- 
        if ( root.childs != null ) {
            // Same drain pattern as Remove: each pass deletes the current first child until none
            // remain.
            for ( int i = 0; i < root.childs.Length; i = 0 ) {
                Remove( root, root.childs[i] );
            }
        }

        // The children are gone but root keeps its condition and commands and becomes a leaf, so
        // its own cmd list can now be returned by Update.
        root.childs        = null;
    }

    //-----------------
    public void ChangeCondition( Param param, appGambitCondition.Type condType ) {
        // Without a controller, or with a null param, nothing changes. Otherwise the old condition
        // is unregistered and a new one of condType is created and registered; commands and
        // children stay as they are.
        if ( m_Controller != null && param != null ) {
            m_Controller.RemoveCondition( param.cond );

            param.cond                  = appGambitCondition.CreateCondition( this, condType );
            m_Controller.AddCondition( param.cond );
        }
    }
    /// <summary>
    /// Same replacement, installing the given condition object.
    /// </summary>
    public void ChangeCondition( Param param, appGambitCondition cond ) {
        if ( m_Controller != null && param != null ) {
            m_Controller.RemoveCondition( param.cond );

            param.cond                  = cond;
            m_Controller.AddCondition( param.cond );
        }
    }
    
    //-----------------
    public void ChangeCommand( Param param, appGambitCommand.Type cmdType ) {
        // Appends a command to the node's list; existing commands stay. Like ChangeCondition, it
        // does nothing without a controller.
        if ( m_Controller != null && param != null ) {
            param.cmd.Add( appGambitCommand.CreateCommand( this, cmdType ) );
        }
    }
    public void ChangeCommand( Param param, appGambitCommand cmd ) {
        if ( m_Controller != null && param != null ) {
            param.cmd.Add( cmd );
        }
    }
    
    //-----------------
    public void SetWork( int index, int value )
    {
        // Only the upper bound is checked. Example: with WORK_MAX at 4, SetWork(4, 1) is ignored.
        if ( index < m_Works.Length ) {
            m_Works[index]  = value;
        }
    }
    public int GetWork( int index ) {
        // Indices past the end read as 0, e.g. GetWork(4) with WORK_MAX at 4.
        if ( index < m_Works.Length ) {
            return m_Works[index];
        }
        
        return 0;
    }

    /// <summary>
    /// Pauses or resumes both Update overloads; forced updates run anyway.
    /// </summary>
    public void SetPause( bool sw ) { m_Pause = sw; }
    public appObjectElement GetElement() { return m_Element; }
    public int GetCount() { return m_List.Count; }
    /// <summary>
    /// Bounds-checked root access that returns null instead of throwing.
    /// </summary>
    public Param GetParam( int index ) {
        if ( 0 <= index && index < m_List.Count ) {
            return m_List[index];
        }
        
        return null;
    }
    /// <summary>
    /// Snapshot of the roots; the nodes themselves are shared, not duplicated.
    /// </summary>
    public Param[] ToArray() { return m_List.ToArray(); }
    
    //-------------
    public appGambit    GetLink() { return m_Link; }
    public void SetLinkGuid( string guid ) {
        // Looks the guid up through the element's area; when it is missing or has no gambit, the
        // current link stays. Unlike SetLink, this keeps the template record and leaves m_Copy
        // alone.
        appObjectElement element = m_Element.FindAreaElement( guid );

        if ( element != null && element.gambit != null ) {
            m_Link  = element.gambit;
        }
    }
    public void SetLinkGuid( appObjectElement element ) {
        // Overload for an element already in hand, with the same checks.
        if ( element != null && element.gambit != null ) {
            m_Link  = element.gambit;
        }
    }
    /// <summary>
    /// Links to gambit, or unlinks with null, and records the template as NONE.
    /// </summary>
    public void SetLink( appGambit gambit ) {
        m_Link  = gambit;

        // SetupTemplate returns at once for NONE, so the existing tree is not cleared here; only
        // the recorded template changes.
        SetTemplate( Template.NONE );
    }
    
    public bool GetLinkCopy() { return m_Copy; }
    /// <summary>
    /// Switching copy mode needs a link; without one the call is ignored and m_Copy keeps its
    /// value.
    /// </summary>
    public void SetLinkCopy( bool sw ) {
        if ( m_Link != null ) {
            m_Copy  = sw;

            if ( m_Copy ) {
                // Rebuilds the linked tree locally. If the linked gambit has a template, Copy ends
                // in SetupTemplate, which sets m_Link to null and m_Copy to false and leaves this
                // gambit with that template instead of a link.
                Copy( m_Link );
            }
            else {
                // Drops the local nodes so that Update delegates to the link again.
                Clear();
            }
        }
    }

    //--------------------------------searching---------------------------------------------
    //--------------------------------------------------------------------------------------
    public List<appGambit.Param> GetPsrams() {
        // Same live list as the List property.
        return m_List;
    }

    /// <summary>
    /// Returns the parent of target by searching each root's subtree depth first. Null means target
    /// is a root or is not in this gambit; null is also the root argument Remove expects for a root
    /// node.
    /// </summary>
    public Param FindParamRoot( Param target ) {
        for ( int i = 0; i < m_List.Count; i++ ) {
            Param result    = _FindParamRoot( m_List[i], target );
            
            if ( result != null ) {
                return result;
            }
        }
        
        return null;
    }
    private Param _FindParamRoot( Param param, Param target ) {
        // Direct children are checked before any deeper level of this subtree.
        if ( param.childs != null ) {
            for ( int i = 0; i < param.childs.Length; i++ ) {
                if ( param.childs[i] == target ) {
                    return param;
                }
            }

            // Then each child's subtree is searched in order, and the first hit is returned.
            for ( int i = 0; i < param.childs.Length; i++ ) {
                Param result    = _FindParamRoot( param.childs[i], target );
                
                if ( result != null ) {
                    return result;
                }
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Schedules cond.Reset after time seconds of Update calls. If cond already has a pending
    /// entry, only its timer restarts and the new time is ignored. Example: CallReset(0.5, c), then
    /// CallReset(1.0, c) 0.3 s later, resets c 0.5 s after the second call.
    /// </summary>
    public void CallReset( float time, appGambitCondition cond ) {
        // Conditions are matched by reference.
        ResetEvent io   = m_ResetEvent.Find( delegate( ResetEvent prop ) {
            return prop.cond == cond;
        } );

        if ( io == null ) {
            m_ResetEvent.Add( new ResetEvent( time, cond ) );
        }
        else {
            io.time     = 0.0f;
        }
    }

    //--------------------------------encoding/decoding-------------------------------------
    //--------------------------------------------------------------------------------------
    public virtual sysJson Encode() {
        // An unlinked gambit with no nodes encodes as null.
        if ( m_Link == null && m_List.Count == 0 ) {
            return null;
        }
        
        // Only one of three forms is written, in priority order: link, then template name, then
        // explicit node list.
        sysJson json    = new sysJson( sysJson.Type.OBJECT );
        
        // A link is stored as the linked element's guid plus the copy flag; no nodes are written,
        // since DecodeLink rebuilds a copy from the link. If the linked gambit has no element, the
        // object stays empty.
        if ( m_Link != null ) {
            appObjectElement element    = m_Link.GetElement();
            
            if ( element != null ) {
                json.AddField( "copy", m_Copy );
                json.AddField( "link", element.GetGuid() );
            }
        }
        else if ( m_Template != Template.NONE ) {
            // A template is stored by enum name, and Decode rebuilds the whole tree from it.
            json.AddField( "temp", m_Template.ToString() );
        }
        else {
            sysJson list    = new sysJson( sysJson.Type.ARRAY );

            for ( int i = 0; i < m_List.Count; i++ ) {
                bool    isBreak = false;
                
                // Roots whose own command list contains STAGECLEAR are not written; the element
                // gets OPTION_STAGECLEAR instead. Only root-level commands are checked here, while
                // Param.Decode checks the nodes at every level.
                foreach ( appGambitCommand cmd in m_List[i].cmd ) {
                    if ( cmd.GetCommandType() == appGambitCommand.Type.STAGECLEAR ) {
                        m_Element.SetOption( appObjectElement.OPTION_STAGECLEAR );
                        
                        isBreak = true;
                        break;
                    }
                }
                // Moves on to the next root without encoding this one.
                if ( isBreak ) {
                    continue;
                }
                
                list.Add( m_List[i].Encode() );
            }
            
            // The "list" key is written only when at least one root was encoded, so a gambit whose
            // roots are all skipped encodes as an empty object.
            if ( list.count > 0 ) {
                json.AddField( "list", list );
            }
        }

        return json;
    }
    
    /// <summary>
    /// Reads what Encode writes. Null or empty input leaves the gambit untouched; otherwise the
    /// current tree is cleared first.
    /// </summary>
    public virtual void Decode( IDictionary json ) {
        if ( json == null || json.Count == 0 ) {
            return;
        }
        
        // Clear leaves m_Link and m_Copy as they were, so a "list" entry decoded into a previously
        // linked gambit keeps that link, while a "temp" entry drops it through SetupTemplate.
        Clear();

        string  link    = MiniJSONUtil.GetSafeString( json, "link" );
        
        if ( !String.IsNullOrEmpty( link ) ) {
            // The guid is resolved within the element's area; when no element matches, nothing is
            // linked and the rest of the object is ignored.
            appObjectElement element    = m_Element.FindAreaElement( link );
            
            if ( element != null ) {
                m_Copy  = MiniJSONUtil.GetSafeBool( json, "copy" );
                
                // Creates a gambit on the target when it has none, so m_Link points at a real
                // gambit.
                if ( element.gambit == null ) {
                    element.CreateGambit( null );
                }

                // The linked tree is not copied here even when "copy" is true; DecodeLink does
                // that later.
                m_Link = element.gambit;
            }
        }
        else {
            string  temp    = MiniJSONUtil.GetSafeString( json, "temp" );
            
            if ( !String.IsNullOrEmpty( temp ) ) {
                // An unknown name maps to NONE, which builds nothing and leaves the gambit empty.
                SetTemplate( GetTemplate( temp ) );
            }
            else {
                IList list  = MiniJSONUtil.GetSafeList( json, "list" );
                
                if ( list != null && list.Count > 0 ) {
                    for ( int i = 0; i < list.Count; i++ ) {
                        // Each entry is expected to be a JSON object that holds one root node.
                        IDictionary item    = (IDictionary)list[i];
                        
                        try {
                            Param param     = new Param();
                            
                            // Param.Decode returns false for a malformed node or for one carrying
                            // STAGECLEAR, and such roots are dropped.
                            if ( param.Decode( this, item ) ) {
                                m_List.Add( param );
                                // Root conditions are registered here and child conditions inside
                                // Param.Decode, so each decoded condition is registered once.
                                m_Controller.AddCondition( param.cond );
                            }
                        }
                        catch ( Exception e ) {
                            // A failing entry is logged and skipped; the remaining entries are
                            // still decoded.
                            Debug.LogWarning( e );
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Second pass after Decode: fills a copied link once m_Link is known. If the linked gambit has
    /// a template, this ends the link as SetLinkCopy describes.
    /// </summary>
    public virtual void DecodeLink() {
        if ( m_Copy ) {
            Copy( m_Link );
        }
    }

    //---------------
    public void InitializeTemplate() {
    }
    public void ReleaseTemplate() {
    }

    //-----------------
    public enum Template {
        /// <summary>
        /// Values are saved by name (ToString in Encode, Enum.Parse in GetTemplate), so renaming
        /// one breaks previously saved data; TEMPLATE_INFO holds one label per value in this order.
        /// </summary>
        NONE,
        ENEMY_SHORT_LV1,
        ENEMY_LONG_LV1,
        FLYENEMY_SHORT_LV1,
        FLYENEMY_LONG_LV1,
        ENEMY_SHORT_LV2,
        ENEMY_LONG_LV2,
        FLYENEMY_SHORT_LV2,
        FLYENEMY_LONG_LV2,
        GIMMICK_ATTACK_LV1,
        GENERATOR,
        CHECKPOINT,
        YAGURA,
        ATTACKWAIT5,
        TORTOISE,
        ENEMY_DEFAULT,
        ENEMY_SHORT_LV3,
        ENEMY_LONG_LV3,
        GENERATOR_DEFAULT,
        GENERATOR_DEFAULT_ON,
    }
    
    /// <summary>
    /// Display labels in the same order as the Template values, one per value including NONE;
    /// adding or reordering values needs the matching change here.
    /// </summary>
    public static string[] TEMPLATE_INFO    = new string[]{
        "無し",
        "ザコ：近距離",
        "ザコ：遠距離",
        "ザコ：飛行_近距離",
        "ザコ：飛行_遠距離",
        "強ザコ：近距離",
        "強ザコ：遠距離",
        "強ザコ：飛行_近距離",
        "強ザコ：遠距離_飛行",
        "ギミック：攻撃系一般",
        "ジェネレータ",
        "チェックポイント",
        "やぐら",
        "1回攻撃後5秒停止",
        "亀",
        "1:被ダメで攻撃 2:距離5m以下で攻撃 3:出現時左右移動",
        "ザコボス：近距離",
        "ザコボス：遠距離",
        "ジェネレータ基本(開始時待機)",
        "ジェネレータ基本(開始時出現)",
    };
    
    /// <summary>
    /// Parses a saved template name; any failure, including an unknown or null name, yields NONE.
    /// The match is case-sensitive.
    /// </summary>
    public static appGambit.Template GetTemplate( string name ) {
        try {
            return (appGambit.Template)Enum.Parse( typeof(appGambit.Template), name );
        }
        catch {
        }
        
        return Template.NONE;
    }

    public appGambit.Template GetTemplate() {
        return m_Template;
    }
    
    /// <summary>
    /// SetupTemplate runs first because the Clear inside it resets m_Template to NONE; the name is
    /// recorded afterwards. For NONE nothing is rebuilt, only the record changes.
    /// </summary>
    public void SetTemplate( appGambit.Template temp ) {
        SetupTemplate( temp );
        
        m_Template  = temp;
    }

    //---------------
    private void SetupTemplate( appGambit.Template temp ) {
        if ( temp == Template.NONE ) {
            return;
        }
        
        // A template gambit is never linked: the link and copy flag are dropped before the tree is
        // rebuilt.
        m_Link      = null;
        m_Copy      = false;
        
        // Existing nodes and their conditions are removed before the template adds its own.
        Clear();
        
        // Several templates share a builder and differ only in arguments: the Lv2 variants pass a
        // 2.5-second interval instead of 3.0, the flying long-range ones attack with STOPATTACK_1,
        // and TORTOISE has its own builder laid out like the short-range one, with 6.0.
        switch ( temp ) {
            case Template.ENEMY_SHORT_LV1:            _Template_EnemyShortLv1( 3.0f, appGambitCommand.Type.ATTACK_1, appGambitCommand.Type.APPROACH );            break;
            case Template.ENEMY_LONG_LV1:             _Template_EnemyLongLv1( 3.0f, appGambitCommand.Type.ATTACK_1, appGambitCommand.Type.NUT_STOP );             break;
            case Template.FLYENEMY_SHORT_LV1:         _Template_FlyEnemyShortLv1( 3.0f, appGambitCommand.Type.ATTACK_1, appGambitCommand.Type.APPROACH );         break;
            case Template.FLYENEMY_LONG_LV1:          _Template_FlyEnemyLongLv1( 3.0f, appGambitCommand.Type.STOPATTACK_1, appGambitCommand.Type.NUT_STOP );      break;
            case Template.ENEMY_SHORT_LV2:            _Template_EnemyShortLv1( 2.5f, appGambitCommand.Type.ATTACK_1, appGambitCommand.Type.APPROACH );            break;
            case Template.ENEMY_LONG_LV2:             _Template_EnemyLongLv1( 2.5f, appGambitCommand.Type.ATTACK_1, appGambitCommand.Type.NUT_STOP );             break;
            case Template.FLYENEMY_SHORT_LV2:         _Template_FlyEnemyShortLv1( 2.5f, appGambitCommand.Type.ATTACK_1, appGambitCommand.Type.APPROACH );         break;
            case Template.FLYENEMY_LONG_LV2:          _Template_FlyEnemyLongLv1( 2.5f, appGambitCommand.Type.STOPATTACK_1, appGambitCommand.Type.NUT_STOP );      break;
            case Template.GIMMICK_ATTACK_LV1:         _Template_GimmickAttack( 3.0f, appGambitCommand.Type.ATTACK_1, appGambitCommand.Type.NUT_STOP );            break;
            // Generator: 3.0 is the state-2 interval and 2.29 the SEC value placed before the
            // ATTACK_1 leaf.
            case Template.GENERATOR:                  _Template_Generator( 3.0f, 2.29f );                                                                         break;
            case Template.CHECKPOINT:                 _Template_CheckPoint();                                                                                     break;
            case Template.YAGURA:                     _Template_Yagura();                                                                                         break;
            case Template.ATTACKWAIT5:                _Template_AttackWait5();                                                                                    break;
            case Template.TORTOISE:                   _Template_Tortoise( 6.0f, appGambitCommand.Type.ATTACK_1, appGambitCommand.Type.APPROACH );                 break;
            // Here 5.0 is the PLAYER_POS_LESS distance, not a time.
            case Template.ENEMY_DEFAULT:              _Template_EnemyDefault( 5.0f, appGambitCommand.Type.NUT_MOVE_RANGE_LR );                                    break;
            case Template.ENEMY_SHORT_LV3:            _Template_EnemyShortLv3();                                                                                  break;
            case Template.ENEMY_LONG_LV3:             _Template_EnemyLongLv3();                                                                                   break;
            case Template.GENERATOR_DEFAULT:          _Template_GeneratorDefault();                                                                               break;
            case Template.GENERATOR_DEFAULT_ON:       _Template_GeneratorDefaultOn();                                                                             break;
        }
    }
    
    //-----------------
    //ザコ近距離
    private void _Template_EnemyShortLv1( float attack_interval, appGambitCommand.Type attackType, appGambitCommand.Type moveType ) {
        //-------------
        //死亡時：停止して真ん中にワープ
        Add( null, appGambitCondition.Type.OBJECT_DEAD, appGambitCommand.Type.DEAD );
        
        //-------------
        Param param1    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // Root order: the OBJECT_DEAD root above is tried first, then this state-1 group, then the
        // root that switches state 1 on. Inside the group, the state-2 branch is tried before the
        // state-2-clear branch, the close-range stop leaf and the move fallback.
        param1.cond.SetValueInt( 1 );
        {
            // While state 2 is set, the SEC child holding the attack interval yields STATE_2_OFF;
            // when it does not yield, the walk falls through to the NUT_STOP leaf.
            Param param2    = Add( param1, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
            param2.cond.SetValueInt( 2 );
            {
                Param param9    = Add( param2, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_OFF );
                param9.cond.SetValueFloat( attack_interval );       //攻撃インターバル
                param9.cond.SetValueReset( 0.01f );

                Add( param2, appGambitCondition.Type.NONE, appGambitCommand.Type.NUT_STOP );
            }
        
            // State 2 clear: PLAYER_POS_LESS_CAM (0.0) and an attack-range check lead to a SEC
            // node that sets state 2, with attackType as the fallback leaf.
            Param param3    = Add( param1, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.NONE );
            param3.cond.SetValueInt( 2 );
            {
                //プレイヤーが近づいたら
                Param param4    = Add( param3, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.NONE );
                param4.cond.SetValueFloat( 0.0f );
                {
                    //抜けた場合は攻撃範囲内
                    Param param5    = Add( param4, appGambitCondition.Type.OBJECT_ATTACKRANGEIN, appGambitCommand.Type.NONE );
                    {
                        //攻撃ステートに遷移
                        Param param9    = Add( param5, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_ON );
                        param9.cond.SetValueFloat( 0.1f );     //攻撃ディレイ
                        param9.cond.SetValueReset( 0.01f );
                        
                        //攻撃
                        Add( param5, appGambitCondition.Type.NONE, attackType );
                    }
                }
            }
        
            // プレイヤーが1m以下にきたら停止
            Param param6    = Add( param1, appGambitCondition.Type.PLAYER_POS_LESS, appGambitCommand.Type.NUT_STOP );
            param6.cond.SetValueFloat( 1.0f );
            
            // Last child of the state-1 group, so moveType is returned whenever no earlier sibling
            // subtree yields a command.
            Add( param1, appGambitCondition.Type.NONE, moveType );
        }

        //-------------
        //画面内なら自分のステートを1にする
        Param param8     = Add( null, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.STATE_1_ON );
        // Lowest-priority root, and the only node in this layout that sets state 1.
        param8.cond.SetValueFloat( 1.0f );
    }
    
    //-----------------
    //ザコ遠距離
    private void _Template_EnemyLongLv1( float attack_interval, appGambitCommand.Type attackType, appGambitCommand.Type moveType ) {
        //-------------
        //死亡時：停止して真ん中にワープ
        Add( null, appGambitCondition.Type.OBJECT_DEAD, appGambitCommand.Type.DEAD );

        //-------------
        Param param1    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // Same layout as the short-range builder, except that the attack branch has no
        // attack-range check (param5 uses a NONE condition as a plain group) and there is no
        // close-range stop leaf.
        param1.cond.SetValueInt( 1 );
        {
            Param param2    = Add( param1, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
            param2.cond.SetValueInt( 2 );
            {
                Param param9    = Add( param2, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_OFF );
                param9.cond.SetValueFloat( attack_interval );       //攻撃インターバル
                param9.cond.SetValueReset( 0.01f );

                Add( param2, appGambitCondition.Type.NONE, appGambitCommand.Type.NUT_STOP );
            }
        
            Param param3    = Add( param1, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.NONE );
            param3.cond.SetValueInt( 2 );
            {
                //プレイヤーが近づいたら
                Param param4    = Add( param3, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.NONE );
                param4.cond.SetValueFloat( 0.0f );
                {
                    //攻撃ステートに遷移
                    Param param5    = Add( param4, appGambitCondition.Type.NONE, appGambitCommand.Type.NONE );
                    {
                        Param param9    = Add( param5, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_ON );
                        param9.cond.SetValueFloat( 0.1f );     //攻撃ディレイ
                        param9.cond.SetValueReset( 0.01f );

                        //攻撃
                        Add( param5, appGambitCondition.Type.NONE, attackType );
                    }
                }
            }
        
            // Fallback of the state-1 group, reached when neither state-2 branch yields.
            Add( param1, appGambitCondition.Type.NONE, moveType );
        }

        //-------------
        //画面内なら自分のステートを1にする
        Param param8     = Add( null, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.STATE_1_ON );
        param8.cond.SetValueFloat( 1.0f );
    }

    //-----------------
    //ザコボス近距離
    private void _Template_EnemyShortLv3() {
        //-------------
        //死亡時：停止して真ん中にワープ
        Add( null, appGambitCondition.Type.OBJECT_DEAD, appGambitCommand.Type.DEAD );
        
        //-------------
        Param param1    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // Root priority: dead check, then the state-4 group, the state-3 group, the state-2 group,
        // the state-1 group, and last a group under a NONE condition whose leaves set states at
        // random weights.
        param1.cond.SetValueInt( 4 );//登場
        {
            // SEC_WHILE with a float and an int, followed by a STATE_4_OFF fallback: when the
            // SEC_WHILE leaf does not yield, state 4 is switched off.
            Param param3    = Add( param1, appGambitCondition.Type.SEC_WHILE, appGambitCommand.Type.NUT_STOP );
            param3.cond.SetValueFloat( 0.1f );   //登場停止時間
            param3.cond.SetValueInt( 1 );

            Add( param1, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_4_OFF );
        }

        //-------------
        Param param2    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // The state-3 group has two children: the EDGE_RIGHT_DISTANCE branch and, added after its
        // block, a STATE_3_OFF fallback.
        param2.cond.SetValueInt( 3 );//バック
        {
            //左端に来ているか
            Param param5    = Add( param2, appGambitCondition.Type.EDGE_RIGHT_DISTANCE, appGambitCommand.Type.NONE );
            param5.cond.SetValueFloat( 3.0f );   //左端認識距離
            {
                Param param3    = Add( param5, appGambitCondition.Type.SEC_WHILE, appGambitCommand.Type.BACKSTEP );
            param3.cond.SetValueFloat( 0.1f );   //登場停止時間
            param3.cond.SetValueInt( 1 );

            }

            // Although written after the closing brace, this leaf belongs to param5, behind its
            // SEC_WHILE BACKSTEP child.
            Add( param5, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_3_OFF );

        }
        // Fallback of the state-3 group, reached when the EDGE_RIGHT_DISTANCE branch does not
        // yield.
        Add( param2, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_3_OFF );

        //-------------
        Param param6    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // State-2 group: an on-screen check, then an attack-range check holding the weighted
        // choices; each level ends with its own fallback leaf.
        param6.cond.SetValueInt( 2 );
        {
            //プレイヤーが近づいたら
            Param param7    = Add( param6, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.NONE );
            param7.cond.SetValueFloat( 0.0f );
            {
                Param param8    = Add( param7, appGambitCondition.Type.OBJECT_ATTACKRANGEIN, appGambitCommand.Type.NONE );
                {

                    //移動を開始　左端
                    Param param9  = Add( param8, appGambitCondition.Type.EDGE_LEFT_DISTANCE, appGambitCommand.Type.NONE );
                    param9.cond.SetValueFloat( 2.0f );   //もどりきるまでの左端認識距離
                    {
                        //攻撃　※attacktypeは1(左位置ベース)を使用すること
                        Param param10    = Add( param9, appGambitCondition.Type.SEC_WHILE, appGambitCommand.Type.ATTACK_1 );
                        param10.cond.SetValueFloat( 0.1f );
                        param10.cond.SetValueInt( 1 );

                        // PROBABILITY leaves carrying two commands. param10 is reused, so each Add
                        // appends a new sibling under param9 in order: SEC_WHILE attack, value 20,
                        // value 50, then the STATE_2_OFF fallback.
                        param10    = Add( param9, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_4_ON , appGambitCommand.Type.STATE_2_OFF);
                        param10.cond.SetValueInt( 20 );
                    //中確率 右ステップ
                        param10    = Add( param9, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_3_ON , appGambitCommand.Type.STATE_2_OFF);
                        param10.cond.SetValueInt( 50 );

                        Add( param9, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_2_OFF );
                    }
                // Indentation aside, this node and the next two are children of param8, placed
                // after the EDGE_LEFT_DISTANCE branch; param9 now names the new sibling.
                param9    = Add( param8, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_4_ON , appGambitCommand.Type.STATE_2_OFF);
                        param9.cond.SetValueInt( 10 );
                    //中確率 右ステップ
                        param9    = Add( param8, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_3_ON , appGambitCommand.Type.STATE_2_OFF);
                        param9.cond.SetValueInt( 50 );

                        Add( param8, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_2_OFF );
                                
                }

                Add( param7, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_3_OFF );
            }

            Add( param6, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_3_OFF );
        }

        //-------------
        //画面外にいるとき
        Param param11    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // State-1 group: PLAYER_POS_GREATER (2.0), then EDGE_LEFT_DISTANCE (3.0) leading to a
        // SEC_WHILE MOVE_LEFT leaf, with a STATE_1_OFF fallback on each of the three levels.
        param11.cond.SetValueInt( 1 );
        {
            Param param12    = Add( param11, appGambitCondition.Type.PLAYER_POS_GREATER, appGambitCommand.Type.NONE );
            param12.cond.SetValueFloat( 2.0f );
            {
                Param param13    = Add( param12, appGambitCondition.Type.EDGE_LEFT_DISTANCE, appGambitCommand.Type.NONE );
                param13.cond.SetValueFloat( 3.0f );   //左端認識距離
                {

                    Param param14    = Add( param13, appGambitCondition.Type.SEC_WHILE, appGambitCommand.Type.MOVE_LEFT );
                    param14.cond.SetValueFloat( 0.1f );
                    param14.cond.SetValueInt( 1 );

                    Add( param13, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_1_OFF );
                }
                
                Add( param12, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_1_OFF );
            }
            
            Add( param11, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_1_OFF );
        }


        //-------------
        Param param0    = Add( null, appGambitCondition.Type.NONE, appGambitCommand.Type.NONE );
        {
            //攻撃中である　→　画面外にいるとき
            Param branch    = Add( param0, appGambitCondition.Type.OBJECT_ATTACKRANGEIN, appGambitCommand.Type.NONE );
            {
                //高確率 バックステップ
                Param roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_2_ON );
                // Only child of this branch: when the PROBABILITY leaf does not yield, the walk
                // moves on to the EDGE_LEFT_DISTANCE_LESSER sibling.
                roll.cond.SetValueInt( 40 );
            }

            //攻撃中ではなく　→　左端にいる
            branch    = Add( param0, appGambitCondition.Type.EDGE_LEFT_DISTANCE_LESSER, appGambitCommand.Type.NONE );
            branch.cond.SetValueFloat( 3.0f );   //左端認識距離
            {
                //高確率 バックステップ
                Param roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_4_ON );
                roll.cond.SetValueInt( 20 );
            //中確率 右ステップ
                roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_2_ON );
                roll.cond.SetValueInt( 50 );

                // Fallback of this branch, reached when neither PROBABILITY leaf yields.
                Add( branch, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_3_ON );
            }

            //攻撃中ではなく　→　画面外にいる
            branch    = Add( param0, appGambitCondition.Type.PLAYER_POS_GREATER, appGambitCommand.Type.NONE );
            branch.cond.SetValueFloat( 2.0f );
            {
                //高確率 バックステップ
                Param roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_4_ON );
                roll.cond.SetValueInt( 15 );
                //中確率 右ステップ
                roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_3_ON );
                roll.cond.SetValueInt( 15 );

                // This PROBABILITY node gets a child, so its own NONE command is never returned;
                // it acts as a gate in front of the SEC_WHILE ATTACK_1 leaf.
                roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.NONE);
                roll.cond.SetValueInt( 15);
                
                Param param3    = Add( roll, appGambitCondition.Type.SEC_WHILE, appGambitCommand.Type.ATTACK_1 );
                param3.cond.SetValueFloat( 0.1f );
                param3.cond.SetValueInt( 1 );


                //低確率で画面内移動
                Add( branch, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_1_ON );
                
            }
        }
    }
    
    //-----------------
    //ザコ遠距離強
    private void _Template_EnemyLongLv3() {
        //-------------
        //死亡時：停止して真ん中にワープ
        Add( null, appGambitCondition.Type.OBJECT_DEAD, appGambitCommand.Type.DEAD );
        
        //-------------
        Param param1    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // Same layout as _Template_EnemyShortLv3 except that the state-2 group waits on a SEC
        // (1.0) node instead of an attack-range check, the state-1 group uses PLAYER_POS_GREATER
        // 4.0 and EDGE_LEFT_DISTANCE 8.0, and the final group's EDGE_LEFT_DISTANCE_LESSER uses
        // 8.0.
        param1.cond.SetValueInt( 4 );//登場
        {
            Param param3    = Add( param1, appGambitCondition.Type.SEC_WHILE, appGambitCommand.Type.NUT_STOP );
            param3.cond.SetValueFloat( 0.1f );   //登場停止時間
            param3.cond.SetValueInt( 1 );

            Add( param1, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_4_OFF );
        }

        //-------------
        Param param2    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        param2.cond.SetValueInt( 3 );//バック
        {
            //左端に来ているか
            Param param5    = Add( param2, appGambitCondition.Type.EDGE_RIGHT_DISTANCE, appGambitCommand.Type.NONE );
            param5.cond.SetValueFloat( 3.0f );   //左端認識距離
            {
                Param param3    = Add( param5, appGambitCondition.Type.SEC_WHILE, appGambitCommand.Type.BACKSTEP );
            param3.cond.SetValueFloat( 0.1f );   //登場停止時間
            param3.cond.SetValueInt( 1 );

            }

            Add( param5, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_3_OFF );

        }
        Add( param2, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_3_OFF );

        //-------------
        Param param6    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        param6.cond.SetValueInt( 2 );
        {
            //プレイヤーが近づいたら
            Param param7    = Add( param6, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.NONE );
            param7.cond.SetValueFloat( 0.0f );
            {

                //攻撃ステートに遷移
                Param param8    = Add( param7, appGambitCondition.Type.SEC, appGambitCommand.Type.NONE);
                // This SEC node has children, so it gates the branch instead of returning NONE,
                // and it gets no SetValueReset call, unlike the SEC leaves in the Lv1 builders.
                param8.cond.SetValueFloat( 1.0f );     //攻撃ディレイ

                {
                    Param param9    = Add( param8, appGambitCondition.Type.EDGE_LEFT_DISTANCE, appGambitCommand.Type.NONE );
                    param9.cond.SetValueFloat( 2.0f );   //もどりきるまでの左端認識距離
                    {
                        //攻撃　※attacktypeは1(左位置ベース)を使用すること
                        Param param10    = Add( param9, appGambitCondition.Type.SEC_WHILE, appGambitCommand.Type.ATTACK_1 );
                        param10.cond.SetValueFloat( 0.1f );
                        param10.cond.SetValueInt( 1 );

                        param10    = Add( param9, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_4_ON , appGambitCommand.Type.STATE_2_OFF);
                        param10.cond.SetValueInt( 20 );
                    //中確率 右ステップ
                        param10    = Add( param9, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_3_ON , appGambitCommand.Type.STATE_2_OFF);
                        param10.cond.SetValueInt( 50 );

                        Add( param9, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_2_OFF );
                    }
                    // As in the short-range Lv3 builder, these weighted leaves sit under param8,
                    // after the EDGE_LEFT_DISTANCE branch.
                    Param roll    = Add( param8, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_4_ON , appGambitCommand.Type.STATE_2_OFF);
                        roll.cond.SetValueInt( 10 );
                    //中確率 右ステップ
                        roll    = Add( param8, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_3_ON , appGambitCommand.Type.STATE_2_OFF);
                        roll.cond.SetValueInt( 50 );

                        Add( param8, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_2_OFF );
                }

                Add( param7, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_3_OFF );
            }

            Add( param6, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_3_OFF );
        }

        //-------------
        //画面外にいるとき
        Param param11    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        param11.cond.SetValueInt( 1 );
        {
            Param param12    = Add( param11, appGambitCondition.Type.PLAYER_POS_GREATER, appGambitCommand.Type.NONE );
            param12.cond.SetValueFloat( 4.0f );
            {
                Param param13    = Add( param12, appGambitCondition.Type.EDGE_LEFT_DISTANCE, appGambitCommand.Type.NONE );
                param13.cond.SetValueFloat( 8.0f );   //左端認識距離
                {

                    Param param14    = Add( param13, appGambitCondition.Type.SEC_WHILE, appGambitCommand.Type.MOVE_LEFT );
                    param14.cond.SetValueFloat( 0.1f );
                    param14.cond.SetValueInt( 1 );

                    Add( param13, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_1_OFF );
                }
                
                Add( param12, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_1_OFF );
            }
            
            Add( param11, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_1_OFF );
        }


        //-------------
        Param param0    = Add( null, appGambitCondition.Type.NONE, appGambitCommand.Type.NONE );
        {
            //攻撃中である　→　画面外にいるとき
            Param branch    = Add( param0, appGambitCondition.Type.OBJECT_ATTACKRANGEIN, appGambitCommand.Type.NONE );
            {
                //高確率 バックステップ
                Param roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_2_ON );
                roll.cond.SetValueInt( 40 );
            }

            //攻撃中ではなく　→　左端にいる
            branch    = Add( param0, appGambitCondition.Type.EDGE_LEFT_DISTANCE_LESSER, appGambitCommand.Type.NONE );
            branch.cond.SetValueFloat( 8.0f );   //左端認識距離
            {
                //高確率 バックステップ
                Param roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_4_ON );
                roll.cond.SetValueInt( 20 );
            //中確率 右ステップ
                roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_2_ON );
                roll.cond.SetValueInt( 50 );

                Add( branch, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_3_ON );
            }

            //攻撃中ではなく　→　画面外にいる
            branch    = Add( param0, appGambitCondition.Type.PLAYER_POS_GREATER, appGambitCommand.Type.NONE );
            branch.cond.SetValueFloat( 2.0f );
            {
                //高確率 バックステップ
                Param roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_4_ON );
                roll.cond.SetValueInt( 15 );
                //中確率 右ステップ
                roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.STATE_3_ON );
                roll.cond.SetValueInt( 15 );

                roll    = Add( branch, appGambitCondition.Type.PROBABILITY, appGambitCommand.Type.NONE);
                roll.cond.SetValueInt( 15);
                
                Param param3    = Add( roll, appGambitCondition.Type.SEC_WHILE, appGambitCommand.Type.ATTACK_1 );
                param3.cond.SetValueFloat( 0.1f );
                param3.cond.SetValueInt( 1 );


                //低確率で画面内移動
                Add( branch, appGambitCondition.Type.NONE, appGambitCommand.Type.STATE_1_ON );
                
            }
        }
    }
    
    //-----------------
    //ザコ近距離_飛行
    private void _Template_FlyEnemyShortLv1( float attack_interval, appGambitCommand.Type attackType, appGambitCommand.Type moveType ) {
        //-------------
        //死亡時：停止して真ん中にワープ
        Add( null, appGambitCondition.Type.OBJECT_DEAD, appGambitCommand.Type.DEAD );
        
        //-------------
        Param param1    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // Flying short-range layout: compared with the ground builder, the attack branch also
        // requires state 3, and the close-range stop is replaced by a state-3 group and a
        // PLAYER_POS_LESS (6.0) group returning MOVE_AIR.
        param1.cond.SetValueInt( 1 );
        {
            Param param2    = Add( param1, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
            param2.cond.SetValueInt( 2 );
            {
                Param param9    = Add( param2, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_OFF );
                param9.cond.SetValueFloat( attack_interval );       //攻撃インターバル
                param9.cond.SetValueReset( 0.01f );

                Add( param2, appGambitCondition.Type.NONE, appGambitCommand.Type.NUT_STOP );
            }
        
            Param param3    = Add( param1, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.NONE );
            param3.cond.SetValueInt( 2 );
            {
                //プレイヤーが近づいたら
                Param param4    = Add( param3, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.NONE );
                param4.cond.SetValueFloat( 0.0f );
                {
                    //抜けた場合は攻撃範囲内
                    Param param5    = Add( param4, appGambitCondition.Type.OBJECT_ATTACKRANGEIN, appGambitCommand.Type.NONE );
                    {
                        // The attack starts only while state 3 is set; state 3 is switched on by
                        // the SEC leaf in the 6.0 group below.
                        Param param9    = Add( param5, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
                        param9.cond.SetValueInt( 3 );
                        {
                            //攻撃ステートに遷移
                            Param param10    = Add( param9, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_ON );
                            param10.cond.SetValueFloat( 0.1f );     //攻撃ディレイ
                            param10.cond.SetValueReset( 0.01f );

                            //攻撃
                            Add( param9, appGambitCondition.Type.NONE, attackType );
                        }
                    }
                }
            }

            //攻撃モード3の時
            Param param6    = Add( param1, appGambitCondition.Type.OBJECT_STATE_ON, moveType );
            // This node has children, so the moveType given as its own command is never returned;
            // only its children's NUT_STOP or moveType leaves are.
            param6.cond.SetValueInt( 3 );
            {
                // プレイヤーが0m以下にきたら停止
                Param param7    = Add( param6, appGambitCondition.Type.PLAYER_POS_LESS, appGambitCommand.Type.NUT_STOP );
                param7.cond.SetValueFloat( 0.0f );

                Add( param6, appGambitCondition.Type.NONE, moveType );
            }

            // プレイヤーが6m以下にきたら上昇
            Param param12    = Add( param1, appGambitCondition.Type.PLAYER_POS_LESS, appGambitCommand.Type.MOVE_AIR );
            // Tried after the state-3 group, so it is reached only when that group yields nothing;
            // its SEC (0.1) child sets state 3, otherwise MOVE_AIR is returned.
            param12.cond.SetValueFloat( 6.0f );
            {
                //上昇
                Param param13    = Add( param12, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_3_ON );
                param13.cond.SetValueFloat( 0.1f );
                param13.cond.SetValueReset( 0.01f );
                
                Add( param12, appGambitCondition.Type.NONE, appGambitCommand.Type.MOVE_AIR );
            }

            // Final fallback of the state-1 group.
            Add( param1, appGambitCondition.Type.NONE, moveType );
        }

        //-------------
        //画面内なら自分のステートを1にする
        Param param8     = Add( null, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.STATE_1_ON );
        param8.cond.SetValueFloat( 1.0f );
    }
    
    //-----------------
    //ザコ遠距離_飛行
    private void _Template_FlyEnemyLongLv1( float attack_interval, appGambitCommand.Type attackType, appGambitCommand.Type moveType ) {
        //-------------
        //死亡時：停止して真ん中にワープ
        Add( null, appGambitCondition.Type.OBJECT_DEAD, appGambitCommand.Type.DEAD );

        //-------------
        Param param1    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // Flying long-range layout: the attack branch is gated on attack range and state 3, as for
        // the short-range flyer.
        param1.cond.SetValueInt( 1 );
        {
            Param param2    = Add( param1, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
            param2.cond.SetValueInt( 2 );
            {
                Param param9    = Add( param2, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_OFF );
                param9.cond.SetValueFloat( attack_interval );       //攻撃インターバル
                param9.cond.SetValueReset( 0.01f );

                Add( param2, appGambitCondition.Type.NONE, appGambitCommand.Type.NUT_STOP );
            }
        
            Param param3    = Add( param1, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.NONE );
            param3.cond.SetValueInt( 2 );
            {
                //プレイヤーが近づいたら
                Param param4    = Add( param3, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.NONE );
                param4.cond.SetValueFloat( 0.0f );
                {
                    //攻撃ステートに遷移
                    Param param5    = Add( param4, appGambitCondition.Type.OBJECT_ATTACKRANGEIN, appGambitCommand.Type.NONE );
                    {
                        Param param9    = Add( param5, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
                        param9.cond.SetValueInt( 3 );
                        {
                            Param param10    = Add( param9, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_ON );
                            param10.cond.SetValueFloat( 0.1f );     //攻撃ディレイ
                            param10.cond.SetValueReset( 0.01f );
                        
                            //攻撃
                            Add( param9, appGambitCondition.Type.NONE, attackType );
                        }
                    }
                }
            }

            //攻撃モード3の時
            Param param6    = Add( param1, appGambitCondition.Type.OBJECT_STATE_ON, moveType );
            // Unlike the short-range flyer, this state-3 node has no children, so it is a leaf and
            // returns moveType whenever it is entered, ahead of the MOVE_AIR group.
            param6.cond.SetValueInt( 3 );

            Param param7    = Add( param1, appGambitCondition.Type.PLAYER_POS_LESS, appGambitCommand.Type.MOVE_AIR );
            param7.cond.SetValueFloat( 6.0f );
            {
                //上昇
                Param param9    = Add( param7, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_3_ON );
                param9.cond.SetValueFloat( 0.1f );
                param9.cond.SetValueReset( 0.01f );
            
                Add( param7, appGambitCondition.Type.NONE, appGambitCommand.Type.MOVE_AIR );
            }

            Add( param1, appGambitCondition.Type.NONE, moveType );
        }

        //-------------
        //画面内なら自分のステートを1にする
        Param param8     = Add( null, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.STATE_1_ON );
        param8.cond.SetValueFloat( 1.0f );
    }

    //-----------------
    //ギミック 攻撃型 レーザー　大砲等
    private void _Template_GimmickAttack( float attack_interval, appGambitCommand.Type attackType, appGambitCommand.Type moveType ) {
        //-------------
        //死亡時：停止して真ん中にワープ
        Param param0    = Add( null, appGambitCondition.Type.OBJECT_DEAD, appGambitCommand.Type.DEAD );
        // The dead root has this SEC child, so its own DEAD command is never returned; DEAD comes
        // from the child's 0.1 wait, and when that child does not yield the walk moves on to the
        // next root.
        Param param1    = Add( param0, appGambitCondition.Type.SEC, appGambitCommand.Type.DEAD );
        param1.cond.SetValueFloat( 0.1f );      //レーザー等削除のための待ち時間

        // Second root: LAUNCHER_LEFT_BULLET with value 0 also returns DEAD.
        Param param4    = Add( null, appGambitCondition.Type.LAUNCHER_LEFT_BULLET, appGambitCommand.Type.DEAD );
        param4.cond.SetValueInt( 0 );

        //-------------
        Param param2    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        param2.cond.SetValueInt( 1 );
        {
            Param param3    = Add( param2, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
            param3.cond.SetValueInt( 2 );
            {
                Param param10    = Add( param3, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_OFF );
                param10.cond.SetValueFloat( attack_interval );       //攻撃インターバル
                param10.cond.SetValueReset( 0.01f );

                Add( param3, appGambitCondition.Type.NONE, appGambitCommand.Type.NUT_STOP );
            }
        
            Param param5    = Add( param2, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.NONE );
            param5.cond.SetValueInt( 2 );
            {
                //プレイヤーが近づいたら
                Param param6    = Add( param5, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.NONE );
                param6.cond.SetValueFloat( 0.0f );
                {
                    // NONE condition used as a plain group around the SEC-then-attack pair, with
                    // no attack-range check as in the short-range enemy builders.
                    Param param7    = Add( param6, appGambitCondition.Type.NONE, appGambitCommand.Type.NONE );
                    {
                        //攻撃ステートに遷移
                        Param param8    = Add( param7, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_ON );
                        param8.cond.SetValueFloat( 0.1f );     //攻撃ディレイ
                        param8.cond.SetValueReset( 0.01f );
                        
                        //攻撃
                        Add( param7, appGambitCondition.Type.NONE, attackType );
                    }
                }
            }

            // moveType, NUT_STOP from SetupTemplate, is the group's fallback.
            Add( param2, appGambitCondition.Type.NONE, moveType );
        }

        //-------------
        //画面内なら自分のステートを1にする
        Param param9     = Add( null, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.STATE_1_ON );
        param9.cond.SetValueFloat( 1.0f );
    }
    //-----------------
    //ジェネレータ
    private void _Template_Generator( float attack_interval, float gen_interval ) {
            //削除
        Param param0    = Add (null,appGambitCondition.Type.OBJECT_DEAD,appGambitCommand.Type.DEAD);
        // Same dead-root pattern as the gimmick builder, with a 1.0 wait.
        Param param1    = Add( param0, appGambitCondition.Type.SEC, appGambitCommand.Type.DEAD );
        param1.cond.SetValueFloat( 1.0f );

        // GENERATOR_NUM_MAX also ends in DEAD after a 1.0 SEC child.
        Param param2    = Add (null,appGambitCondition.Type.GENERATOR_NUM_MAX,appGambitCommand.Type.DEAD);
        Param param3    = Add( param2, appGambitCondition.Type.SEC, appGambitCommand.Type.DEAD );
        param3.cond.SetValueFloat( 1.0f );

        Param param5    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        param5.cond.SetValueInt( 1 );
        {
            Param param6    = Add( param5, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
            param6.cond.SetValueInt( 2 );
            {
                Param param11    = Add( param6, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_OFF );
                param11.cond.SetValueFloat( attack_interval );       //攻撃インターバル
                param11.cond.SetValueReset( 0.01f );

                Add( param6, appGambitCondition.Type.NONE, appGambitCommand.Type.NUT_STOP );
            }
        
            Param param7    = Add( param5, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.NONE );
            param7.cond.SetValueInt( 2 );
            {
                // Two nested NONE-condition groups with no other children; they only wrap the SEC
                // and ATTACK_1 pair.
                Param param8    = Add( param7, appGambitCondition.Type.NONE, appGambitCommand.Type.NONE );
                {
                    Param param9    = Add( param8, appGambitCondition.Type.NONE, appGambitCommand.Type.NONE );
                    {
                        //攻撃ステートに遷移
                        Param param11    = Add( param9, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_ON );
                        // gen_interval, 2.29 from SetupTemplate, is the value of the SEC leaf that
                        // sets state 2.
                        param11.cond.SetValueFloat( gen_interval );     //攻撃ディレイ
                        param11.cond.SetValueReset( 0.01f );
                        
                        //攻撃
                        Add( param9, appGambitCondition.Type.NONE, appGambitCommand.Type.ATTACK_1 );
                    }
                }
            }

            // The state-1 group falls back to NUT_STOP rather than a move command.
            Add( param5, appGambitCondition.Type.NONE, appGambitCommand.Type.NUT_STOP );
        }

        //-------------
        //画面内なら自分のステートを1にする
        Param param10     = Add( null, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.STATE_1_ON );
        param10.cond.SetValueFloat( 1.0f );
    }


    //-----------------
    //CheckPoint
    private void _Template_CheckPoint() {
        //-------------
        //死亡時：次のエリアへ
        Add( appGambitCondition.Type.OBJECT_DEAD, appGambitCommand.Type.NEXTAREA );
    }

    //-----------------
    //やぐら
    private void _Template_Yagura() {
        //-------------
        //倒される
        Add( appGambitCondition.Type.OBJECT_DEAD, appGambitCommand.Type.DEAD );
    }
    //-----------------
    //1回攻撃後5秒停止
    private void _Template_AttackWait5() {
        //ギミック等が毎回待機する
        Param param1    = Add( appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // Two roots with opposite tests on state 1, built with the root-level Add overload. In
        // state 1 a SEC (5.0) leaf yields STATE_1_OFF, falling through to NUT_STOP; out of state 1
        // a SEC (1.0) leaf yields STATE_1_ON, falling through to ATTACK_1.
        param1.cond.SetValueInt( 1 );
        {
            Param param2    = Add( param1, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_1_OFF );
            param2.cond.SetValueFloat( 5.0f );      //攻撃インターバル
            param2.cond.SetValueReset( 0.01f );

            //攻撃中は停止
            Add( param1, appGambitCondition.Type.NONE, appGambitCommand.Type.NUT_STOP );
        }

        //攻撃していなかったら
        Param param3    = Add( appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.NONE );
        param3.cond.SetValueInt( 1 );
        {
            //何かをする瞬間までの時間
            Param param4    = Add( param3, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_1_ON );
            param4.cond.SetValueFloat( 1.0f );      //攻撃インターバル
            param4.cond.SetValueReset( 0.01f );

            //攻撃する
            Add( param3, appGambitCondition.Type.NONE, appGambitCommand.Type.ATTACK_1 );
        }
    }
    //-----------------
    //亀
    private void _Template_Tortoise( float attack_interval, appGambitCommand.Type attackType, appGambitCommand.Type moveType ) {
        //-------------
        //死亡時：停止して真ん中にワープ
        Add( null, appGambitCondition.Type.OBJECT_DEAD, appGambitCommand.Type.DEAD );
        
        //-------------
        Param param1    = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
        // Same shape as _Template_EnemyShortLv1; SetupTemplate passes the same commands, so only
        // the 6.0 interval differs.
        param1.cond.SetValueInt( 1 );
        {
            Param param2    = Add( param1, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NONE );
            param2.cond.SetValueInt( 2 );
            {
                Param param9    = Add( param2, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_OFF );
                param9.cond.SetValueFloat( attack_interval );       //攻撃インターバル
                param9.cond.SetValueReset( 0.01f );

                Add( param2, appGambitCondition.Type.NONE, appGambitCommand.Type.NUT_STOP );
            }
        
            Param param3    = Add( param1, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.NONE );
            param3.cond.SetValueInt( 2 );
            {
                //プレイヤーが近づいたら
                Param param4    = Add( param3, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.NONE );
                param4.cond.SetValueFloat( 0.0f );
                {
                    //抜けた場合は攻撃範囲内
                    Param param5    = Add( param4, appGambitCondition.Type.OBJECT_ATTACKRANGEIN, appGambitCommand.Type.NONE );
                    {
                        //攻撃ステートに遷移
                        Param param9    = Add( param5, appGambitCondition.Type.SEC, appGambitCommand.Type.STATE_2_ON );
                        param9.cond.SetValueFloat( 0.1f );     //攻撃ディレイ
                        param9.cond.SetValueReset( 0.01f );
                        
                        //攻撃
                        Add( param5, appGambitCondition.Type.NONE, attackType );
                    }
                }
            }

            // プレイヤーが1m以下にきたら停止
            Param param6    = Add( param1, appGambitCondition.Type.PLAYER_POS_LESS, appGambitCommand.Type.NUT_STOP );
            param6.cond.SetValueFloat( 1.0f );
            
            Add( param1, appGambitCondition.Type.NONE, moveType );
        }

        //-------------
        //画面内なら自分のステートを1にする
        Param param8     = Add( null, appGambitCondition.Type.PLAYER_POS_LESS_CAM, appGambitCommand.Type.STATE_1_ON );
        param8.cond.SetValueFloat( 1.0f );
    }
    
    
    //-----------------
    private void _Template_EnemyDefault( float range, appGambitCommand.Type cmd ) {
        // Three flat roots tried in order: OBJECT_DAMAGE, then PLAYER_POS_LESS with range, then
        // OBJECT_APPEAR returning cmd (NUT_MOVE_RANGE_LR from SetupTemplate). There is no fallback
        // leaf, so Update returns null when none of them yields.
        Param           param = null;
        
        //被ダメージ時
        Add( appGambitCondition.Type.OBJECT_DAMAGE, appGambitCommand.Type.ATTACK_1 );

        //距離が範囲以下なら攻撃
        param   = Add( appGambitCondition.Type.PLAYER_POS_LESS, appGambitCommand.Type.ATTACK_1 );
        param.cond.SetValueFloat( range );

        //出現時左右移動
        Add( appGambitCondition.Type.OBJECT_APPEAR, cmd );
    }
    
    
    
    //-----------------
    private void _Template_GeneratorDefault() {
        Param           param   = null;
        Param           parent  = null;
        
        //ジェネレターが生まれて７秒はとまる
        parent   = Add( null, appGambitCondition.Type.SEC_REPEAT, appGambitCommand.Type.NONE );
        // SEC_REPEAT root (7.0), tried first; its two children test state 1 on and off and switch
        // it the other way.
        parent.cond.SetValueFloat( 7.0f );

        param   = Add( parent, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.STATE_1_OFF );
        param.cond.SetValueInt( 1 );

        param   = Add( parent, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.STATE_1_ON );
        param.cond.SetValueInt( 1 );
        
        //画面内
        param   = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.ATTACK_1 );
        // Attacks while state 1 is set and stops otherwise; _Template_GeneratorDefaultOn swaps the
        // commands of these two roots.
        param.cond.SetValueInt( 1 );
        
        //画面外
        param   = Add( null, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.NUT_STOP );
        param.cond.SetValueInt( 1 );
    }
    
    //-----------------
    private void _Template_GeneratorDefaultOn() {
        Param           param   = null;
        Param           parent  = null;
        
        //ジェネレターが生まれて７秒はとまる
        parent   = Add( null, appGambitCondition.Type.SEC_REPEAT, appGambitCommand.Type.NONE );
        parent.cond.SetValueFloat( 7.0f );

        param   = Add( parent, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.STATE_1_OFF );
        param.cond.SetValueInt( 1 );

        param   = Add( parent, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.STATE_1_ON );
        param.cond.SetValueInt( 1 );
        
        //画面外
        param   = Add( null, appGambitCondition.Type.OBJECT_STATE_OFF, appGambitCommand.Type.ATTACK_1 );
        // Mirror of _Template_GeneratorDefault: ATTACK_1 when state 1 is clear, NUT_STOP when it
        // is set.
        param.cond.SetValueInt( 1 );
        
        //画面内
        param   = Add( null, appGambitCondition.Type.OBJECT_STATE_ON, appGambitCommand.Type.NUT_STOP );
        param.cond.SetValueInt( 1 );
    }
    
    
    //--------------------------------------------------------------------------------------
    public class Param {
        public Param() {
        }
        
        /// <summary>
        /// Resets this node's condition, then every descendant's, depth first; cond must be
        /// non-null, which holds until Remove sets it to null.
        /// </summary>
        public void Reset() {
            cond.Reset();

            if ( childs != null ) {
                foreach ( Param param in childs ) {
                    param.Reset();
                }
            }
        }

        /// <summary>
        /// Checked together with cond.enabled before a node is entered; Add and CopyParam set it
        /// true, and Decode reads it from JSON.
        /// </summary>
        public bool                     enabled;
        public appGambitCondition       cond;
        /// <summary>
        /// Commands returned together when this node is the winning leaf; a node with children
        /// never returns them.
        /// </summary>
        public List<appGambitCommand>   cmd         = new List<appGambitCommand>();
        /// <summary>
        /// Null for a leaf. An array that Add grows and Remove shrinks one element at a time; its
        /// order is the evaluation priority.
        /// </summary>
        public Param[]                  childs;
        
        //------------
        public sysJson Encode() {
            // Writes the enabled flag, the condition, the command list and, when present, the
            // children, in the shape Param.Decode reads.
            sysJson json    = new sysJson( sysJson.Type.OBJECT );

            json.AddField( "enabled", enabled );
            json.AddField( "cond", cond.Encode() );
            
            sysJson list    = new sysJson( sysJson.Type.ARRAY );
            foreach ( appGambitCommand a_cmd in cmd ) {
                // Commands that carry values are written as objects, the rest as only their type
                // name; Param.Decode accepts both forms.
                if ( a_cmd.hasValue ) {
                    list.Add( a_cmd.Encode() );
                }
                else {
                    list.Add( a_cmd.GetCommandType().ToString() );
                }
            }
            json.AddField( "cmd", list );

            //childs
            if ( childs != null && childs.Length > 0 ) {
                sysJson array       = new sysJson( sysJson.Type.ARRAY );
                
                for ( int i = 0; i < childs.Length; i++ ) {
                    // Children are encoded recursively in order; the STAGECLEAR filtering in
                    // appGambit.Encode applies to roots only.
                    array.Add( childs[i].Encode() );
                }
                
                json.AddField( "childs", array );
            }
            
            return json;
        }
        
        /// <summary>
        /// Fills this node from json and returns true on success; false tells the caller to drop
        /// it. Any exception inside is logged and also gives false.
        /// </summary>
        public bool Decode( appGambit parent, IDictionary json ) {
            if ( json == null || json.Count == 0 ) {
                return false;
            }
            
            try {
                enabled  = MiniJSONUtil.GetSafeBool( json, "enabled" );
                
                //condition
                IDictionary condJson    = MiniJSONUtil.GetSafeDictionary( json, "cond" );
                // A node without a condition object is rejected.
                if ( condJson == null || condJson.Count == 0 ) {
                    return false;
                }
                
                // The condition type is parsed by name; an unknown name, or a type CreateCondition
                // returns no condition for, throws, and the catch turns that into false.
                cond    = appGambitCondition.CreateCondition( parent, (appGambitCondition.Type)Enum.Parse( typeof(appGambitCondition.Type), MiniJSONUtil.GetSafeString( condJson, "type" ) ) );
                cond.Decode( condJson );
                
                //command
                IList cmdJson   = MiniJSONUtil.GetSafeList( json, "cmd" );
                if ( cmdJson != null && cmdJson.Count > 0 ) {
                    for ( int i = 0; i <cmdJson.Count; i++ ) {
                        appGambitCommand    value    = null;
                        
                        // Each entry is either an object with a "type" field plus values, or a
                        // bare type-name string.
                        IDictionary item    = MiniJSONUtil.GetDictionary( cmdJson, i );
                        if ( item != null ) {
                            value   = appGambitCommand.CreateCommand( parent, MiniJSONUtil.GetSafeString( item, "type" ) );
                            value.Decode( item );
                        }
                        else {
                            value   = appGambitCommand.CreateCommand( parent, MiniJSONUtil.GetString( cmdJson, i ) );
                        }
                        
                        if ( value != null ) {
                            cmd.Add( value );
                            
                            // A STAGECLEAR command marks the owning element and rejects the whole
                            // node, so neither it nor its children are kept.
                            if ( value.GetCommandType() == appGambitCommand.Type.STAGECLEAR ) {
                                parent.GetElement().SetOption( appObjectElement.OPTION_STAGECLEAR );
                                return false;
                            }
                        }
                    }
                }
                else {
                    // With no "cmd" list, the key is read as a single command type name.
                    cmd.Add( appGambitCommand.CreateCommand( parent, (appGambitCommand.Type)Enum.Parse( typeof(appGambitCommand.Type), MiniJSONUtil.GetSafeString( json, "cmd" ) ) ) );
                }
                
                //childs
                IList list  = MiniJSONUtil.GetSafeList( json, "childs" );
                if ( list != null && list.Count > 0 ) {
                    // Sized for every entry, then shrunk to the children that decoded. Example:
                    // three entries with the middle one rejected leave an array of two.
                    childs   = new Param[list.Count];
                    int     count   = 0;
                    
                    for ( int i = 0; i < list.Count; i++ ) {
                        Param   param   = new Param();

                        if ( param.Decode( parent, (IDictionary)list[i] ) ) {
                            childs[count++]   = param;
                            // Child conditions are registered here and grandchildren's by the
                            // recursive Decode; the root's own condition is registered by
                            // appGambit.Decode.
                            parent.controller.AddCondition( param.cond );
                        }
                    }
                    
                    Array.Resize( ref childs, count );
                }
                
                return true;
            }
            catch ( Exception e ) {
                Debug.LogWarning( e );
            }
            
            return false;
        }
    }
    
    /// <summary>
    /// Size of m_Works, read when each instance allocates the array and by Clear and Release.
    /// </summary>
    public static int    WORK_MAX = 4;
    
    /// <summary>
    /// Receives AddCondition and RemoveCondition as nodes are built and removed; may be null.
    /// </summary>
    private appGambitController     m_Controller;
    /// <summary>
    /// Owner element: used for the owner check in Update, the guid lookup for links and the
    /// stage-clear option.
    /// </summary>
    private appObjectElement        m_Element;
    
    private List<Param>             m_List      = new List<Param>();
    /// <summary>
    /// Integer slots read and written through GetWork and SetWork; zeroed by Clear and Release.
    /// </summary>
    private int[]                   m_Works     = new int[WORK_MAX];
    
    /// <summary>
    /// Template last applied; when not NONE and no link is set, Encode saves only this name instead
    /// of the node list.
    /// </summary>
    private Template                m_Template;
    
    /**
     * m_Link有時有効.
     * 無効の場合は、新規編集用の参照.
     */
    private appGambit               m_Link;
    /// <summary>
    /// Meaningful only together with m_Link: true runs a local copy of the linked tree, false makes
    /// Update delegate to the link.
    /// </summary>
    private bool                    m_Copy;
}
