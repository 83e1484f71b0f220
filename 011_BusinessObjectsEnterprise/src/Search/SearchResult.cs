/*
 * Decodes a search reply string into a property bag and exposes its parts: matched documents and
 * matched queries as info-object collections, the category and suggestion bags as they are, and
 * paging counts. fromXML is the entry point the search service uses. It wraps the constructor and
 * turns decoding failures into a null result.
 */
using System;
using BusinessObjects.Enterprise.Framework;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.OcaFramework;
using BusinessObjects.Enterprise.Plugin;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.Properties.Internal;

namespace BusinessObjects.Enterprise.Search
{
public class SearchResult
{
	private IInfoObjects m_hitObjects;
	private IInfoObjects m_universeObjects;
	private PropertyBag m_categoryBag;
	private PropertyBag m_suggestionBag;
	private int m_docsCount = 0;
	private int m_instCount = 0;
	private int m_estimatedPages;
	private float m_pageFactor;

	public virtual int EstimatedPages
	{
		get
		{
			return m_estimatedPages;
		}
	}
	
	public virtual int TotalDocCount
	{
		get
		{
			return m_docsCount;
		}
	}
	
	public virtual int TotalInstCount
	{
		get
		{
			return m_instCount;
		}
	}

	public virtual float PageFactor
	{
		get
		{
			return m_pageFactor;
		}
	}
	
	public virtual IInfoObjects HitObjects
	{
		get
		{
			return m_hitObjects;
		}
	}

	public virtual IInfoObjects UniverseObjects
	{
		get
		{
			return m_universeObjects;
		}
	}

	public virtual PropertyBag CategoryBag
	{
		get
		{
			return m_categoryBag;
		}
	}

	public virtual PropertyBag SuggestionBag
	{
		get
		{
			return m_suggestionBag;
		}
	}

	 
	 public SearchResult(ISecuritySession session, IPluginMgr pluginMgr, string hitsXrl)
	 {
		try
		{
			 // The whole reply is unpacked once, and every section below is taken from that one
			 // bag.
			 PropertyBag XRLPropertyBag = getXRLPropertyBag(hitsXrl);

			 // Hit documents and hit queries become separate SearchInfoObjects collections; a null
			 // section bag gives an empty collection.
			 m_hitObjects = new SearchInfoObjects(session, pluginMgr, XRLPropertyBag.GetPropertyBag(PropertyIds.SI_HIT_DOCS));
			 m_universeObjects = new SearchInfoObjects(session, pluginMgr, XRLPropertyBag.GetPropertyBag(PropertyIds.SI_HIT_QUERIES));
			 m_categoryBag = XRLPropertyBag.GetPropertyBag(PropertyIds.SI_HIT_CATEGORIES);
			 m_suggestionBag = XRLPropertyBag.GetPropertyBag(PropertyIds.SI_HIT_SUGGESTIONS);

			 extractPageInfo(XRLPropertyBag);
		}
		catch (SDKException e)
		{	
			throw e;	
		}
	 }

	 private void extractPageInfo(PropertyBag pb)
	 {
		 // Page data sits in its own SI_HIT_PAGE_INFO bag, and the double page factor is narrowed
		 // to float.
		 PropertyBag pginfo = pb.GetPropertyBag("SI_HIT_PAGE_INFO");
		 m_estimatedPages = pginfo.GetInt("SI_ESTIMATED_PAGES");
		 m_docsCount = pginfo.GetInt("SI_HIT_DOCCOUNT");
		 m_instCount = pginfo.GetInt("SI_HIT_HITCOUNT");
		 m_pageFactor = (float) pginfo.GetDouble("SI_PAGE_FACTOR");
	 }

	 private PropertyBag getXRLPropertyBag(string hitsXrl)
	 {
		PropertyBag XRLPropertyBag = new PropertyBag();


		// The string is fed to a WireOb3Unpacker, and the new bag unpacks itself from it.
		WireOb3Unpacker reply = new WireOb3Unpacker();
		reply.initialize(hitsXrl);

		XRLPropertyBag.unpack(reply);
		return XRLPropertyBag;
	 }

	 /// <summary>
	 /// IO and SDK exceptions are written to standard error and answered with null, so callers must
	 /// check for null instead of catching.
	 /// </summary>
	 public static SearchResult fromXML(ISecuritySession session, IPluginMgr pluginMgr, string inputString)
	 {
		 try
		 {
		 SearchResult r = new SearchResult(session, pluginMgr, inputString);
		 return r;
		 }
		 catch (System.IO.IOException e)     { SupportClassSDK.WriteStackTrace(e, Console.Error); return null; }
		 catch (SDKException e) { SupportClassSDK.WriteStackTrace(e, Console.Error); return null; }
	 }
}
}
