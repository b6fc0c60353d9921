-- Stand-in for the chat server's sign-in through the OneHub server, as 004's chat uses it: a client logs in (SASL
-- PLAIN) with its OneHub access token as the password. The token names its issuer (claim "iss"); an issuer that
-- onehub_issuer_pattern admits (default: an https address on 127.0.0.1, where the OneHub stand-in runs on a port of
-- its own choosing) is asked through its introspection endpoint (RFC 7662) whether the token is live and whose; it
-- must be the user's. The users themselves and their passwords (users.txt, prosodyctl register) stay in prosody's
-- store, and a password of theirs signs in as well.
local new_sasl = require "util.sasl".new;
local saslprep = require "util.encodings".stringprep.saslprep;
local base64 = require "util.encodings".base64;
local secure_equals = require "util.hashes".equals;
local json = require "util.json";
local http = require "net.http";
local async = require "util.async";

local accounts = module:open_store("accounts");
local issuer_pattern = module:get_option_string("onehub_issuer_pattern", "^https://127%.0%.0%.1:%d+/$");

-- The token's claims, read without checking them: only the issuer is taken from them, and it is asked.
local function claims(token)
	local payload = token:match("^[%w_-]+%.([%w_-]+)%.[%w_-]+$");
	if not payload then return nil; end
	payload = payload:gsub("-", "+"):gsub("_", "/");
	local decoded = base64.decode(payload .. string.rep("=", -#payload % 4));
	return decoded and json.decode(decoded);
end

local function token_is_users(username, token)
	local c = claims(token);
	if type(c) ~= "table" or type(c.iss) ~= "string" or not c.iss:match(issuer_pattern) then return false; end
	local response = async.wait_for(http.request(c.iss .. "introspect", {
		method = "POST"; insecure = true; -- the stand-in's certificate is self-signed, made at its start
		headers = { ["Content-Type"] = "application/x-www-form-urlencoded" };
		body = http.formencode({ token = token });
	}));
	local result = response and response.code == 200 and json.decode(response.body);
	return type(result) == "table" and result.active == true and result.username == username;
end

local provider = {};

function provider.test_password(username, password)
	local account = accounts:get(username);
	if not account then return nil, "Auth failed. Invalid username"; end
	if account.password and secure_equals(saslprep(password) or "", account.password) or token_is_users(username, password) then
		return true;
	end
	return nil, "Auth failed. Invalid username, password or token.";
end

function provider.get_password(username) return (accounts:get(username) or {}).password; end

function provider.set_password(username, password)
	local account = accounts:get(username);
	if not account then return nil, "Account not available."; end
	account.password = saslprep(password);
	return accounts:set(username, account);
end

function provider.user_exists(username) return accounts:get(username) ~= nil; end

function provider.users() return accounts:users(); end

function provider.create_user(username, password) return accounts:set(username, { password = saslprep(password) }); end

function provider.delete_user(username) return accounts:set(username, nil); end

function provider.get_sasl_handler()
	return new_sasl(module.host, {
		plain_test = function(_, username, password) return provider.test_password(username, password), true; end;
	});
end

module:provides("auth", provider);
