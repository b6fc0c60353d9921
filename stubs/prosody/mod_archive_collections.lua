-- Stand-in for the server side of message archiving (XEP-0136, urn:xmpp:archive), which 004's archive sync asks for
-- and prosody does not serve: <list/> and <retrieve/> answered from the one-to-one messages mod_mam stores.
-- A collection is one partner's messages without a pause longer than archive_collection_gap seconds (default 30
-- minutes); it starts at its first message, and each message gives its offset in seconds from that start.
local st = require "util.stanza";
local jid_bare = require "util.jid".bare;
local datetime = require "util.datetime";

local xmlns_archive = "urn:xmpp:archive";
local xmlns_rsm = "http://jabber.org/protocol/rsm";
local archive = module:open_store("archive", "archive");
local gap = module:get_option_number("archive_collection_gap", 1800);

-- The user's collections with the partner (with all partners when nil), oldest first.
local function collections(username, with)
	local list, current = {}, {};
	for key, item, when, partner in archive:find(username, { with = with }) do
		local body = item:get_child_text("body");
		if body then
			local c = current[partner];
			if not c or when - c.last > gap then
				c = { with = partner, start = when, messages = {} };
				current[partner] = c;
				list[#list + 1] = c;
			end
			c.last = when;
			c.messages[#c.messages + 1] = {
				outbound = jid_bare(item.attr.from) == username .. "@" .. module.host;
				secs = string.format("%d", when - c.start), body = body, id = item.attr.id or key;
			};
		end
	end
	return list;
end

-- Adds the page the request's result set asks for (max, index), and the <set/> that describes it.
local function add_page(reply, query, items, add)
	local set = query:get_child("set", xmlns_rsm);
	local max = set and tonumber(set:get_child_text("max")) or #items;
	local index = set and tonumber(set:get_child_text("index")) or 0;
	local last = math.min(#items, index + max);
	for i = index + 1, last do add(items[i]); end
	reply:tag("set", { xmlns = xmlns_rsm });
	if last > index then
		reply:text_tag("first", string.format("%d", index), { index = string.format("%d", index) })
			:text_tag("last", string.format("%d", last - 1));
	end
	reply:text_tag("count", string.format("%d", #items)):up();
end

module:hook("iq-get/self/urn:xmpp:archive:list", function (event)
	local origin, stanza = event.origin, event.stanza;
	local query = stanza.tags[1];
	local start = query.attr.start and datetime.parse(query.attr.start) or -math.huge;
	local stop = query.attr["end"] and datetime.parse(query.attr["end"]) or math.huge;
	local found = {};
	for _, c in ipairs(collections(origin.username, query.attr.with and jid_bare(query.attr.with))) do
		if c.start >= start and c.start <= stop then found[#found + 1] = c; end
	end
	local reply = st.reply(stanza):tag("list", { xmlns = xmlns_archive });
	add_page(reply, query, found, function (c)
		reply:tag("chat", { with = c.with, start = datetime.datetime(c.start) }):up();
	end);
	origin.send(reply);
	return true;
end);

module:hook("iq-get/self/urn:xmpp:archive:retrieve", function (event)
	local origin, stanza = event.origin, event.stanza;
	local query = stanza.tags[1];
	local with, start = jid_bare(query.attr.with or ""), datetime.parse(query.attr.start or "");
	local found;
	for _, c in ipairs(with and start and collections(origin.username, with) or {}) do
		if math.floor(c.start) == math.floor(start) then found = c; end
	end
	if not found then
		origin.send(st.error_reply(stanza, "cancel", "item-not-found"));
		return true;
	end
	local reply = st.reply(stanza):tag("chat", { xmlns = xmlns_archive, with = with, start = datetime.datetime(found.start) });
	add_page(reply, query, found.messages, function (m)
		reply:tag(m.outbound and "to" or "from", { secs = m.secs }):text_tag("body", m.body):text_tag("messageid", m.id):up();
	end);
	origin.send(reply);
	return true;
end);
