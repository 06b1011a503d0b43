/*
 * Stand-in for the vendor's native sign-in / pay library BRILEZO2.dll (built here as
 * libBRILEZO2.so; Mono finds it through the dllmap in each calling assembly's .dll.config).
 * It holds the exports that TorlaVex.ServerCommunicate (pay), TorlaVex.Account and EasyPay (sign-in, device id) declare:
 * - one local user, signed in when the library loads (a returning user), out after
 *   BRILEZO_LidLogout until BRILEZO_LidLogin (which stands for the login window) signs it in
 *   again; BRILEZO_LidInit only takes the callbacks and leaves the session as it is;
 *   its token is what the stub server's vendor-cloud oauth/token exchanges for an id;
 * - a fixed device id;
 * - the pay calls open no cashier: each reports the order as not paid (-1) through the callback
 *   and returns 0. Nothing is ever paid.
 */
#include <stdio.h>
#include <string.h>

#define LOCAL_TOKEN "brilezo-local-user-token"
#define DEVICE_ID "BRILEZO-STUB-DEVICE-0001"

typedef void (*login_cb)(const char *loginInfo);
typedef void (*logout_cb)(int errorCode);
typedef void (*paystatus_cb)(int nRetCode, const char *orderNum);

static login_cb on_login;
static logout_cb on_logout;
static int signed_in = 1;

static void put(char *buf, int len, const char *text)
{
    if (buf == NULL || len <= 0)
        return;
    strncpy(buf, text, (size_t)len - 1);
    buf[len - 1] = '\0';
}

static void login_info(char *buf, int len)
{
    char text[256];
    snprintf(text, sizeof text, "{\"loginInfo\":{\"loginstatus\":%s,\"token\":\"%s\"}}",
             signed_in ? "true" : "false", signed_in ? LOCAL_TOKEN : "");
    put(buf, len, text);
}

int BRILEZO_LidInit(const char *appInfo, login_cb login_listener, logout_cb logout_listener)
{
    if (appInfo == NULL || strstr(appInfo, "mchId") == NULL)
        return -1;
    on_login = login_listener;
    on_logout = logout_listener;
    return 0;
}

int BRILEZO_LidClose(void)
{
    on_login = NULL;
    on_logout = NULL;
    return 0;
}

int BRILEZO_LidGetLoginStatus(char *loginInfo, int bufLen)
{
    login_info(loginInfo, bufLen);
    return 0;
}

int BRILEZO_LidLogin(void *hwndParent)
{
    char text[256];
    signed_in = 1;
    login_info(text, sizeof text);
    if (on_login)
        on_login(text);
    return 0;
}

int BRILEZO_LidLogout(void)
{
    signed_in = 0;
    if (on_logout)
        on_logout(0);
    return 0;
}

int BRILEZO_GetDeviceID(const char *appInfo, char *cDeviceID, int bufLen)
{
    put(cDeviceID, bufLen, DEVICE_ID);
    return 0;
}

/* The order number is the "mchNo" of the JSON the caller passes. */
static void report_not_paid(const char *in_param, char *outbuffer, int bufLen, paystatus_cb cb)
{
    char order[128] = "";
    const char *p = in_param ? strstr(in_param, "\"mchNo\":\"") : NULL;
    if (p)
    {
        size_t n = 0;
        p += strlen("\"mchNo\":\"");
        while (p[n] && p[n] != '"' && n < sizeof order - 1)
            n++;
        memcpy(order, p, n);
        order[n] = '\0';
    }
    char text[256];
    snprintf(text, sizeof text, "{\"code\":-1,\"mchNo\":\"%s\",\"message\":\"not paid\"}", order);
    put(outbuffer, bufLen, text);
    if (cb)
        cb(-1, order);
}

int BRILEZO_PayByToken(void *hwndParent, const char *prikey, const char *in_param, const char *token,
                       char *outbuffer, int bufLen, paystatus_cb cb)
{
    report_not_paid(in_param, outbuffer, bufLen, cb);
    return 0;
}

int BRILEZO_Pay(void *hwndParent, const char *prikey, const char *in_param, char *outbuffer, int bufLen,
                paystatus_cb cb)
{
    report_not_paid(in_param, outbuffer, bufLen, cb);
    return 0;
}

int BRILEZO_PayByDeviceID(void *hwndParent, const char *prikey, const char *in_param, char *outbuffer,
                          int bufLen, paystatus_cb cb)
{
    report_not_paid(in_param, outbuffer, bufLen, cb);
    return 0;
}
